using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.View.LoginSequence.Events {
	
	/// <summary>
	/// Every instance has the "FORM_SUBMITTED" type, and Name tells handlers which form was
	/// submitted.
	/// </summary>
	public class FormSubmissionEvent : Event {

		private string _name;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">Name of the form: "LOGIN" or "REGISTER"</param>
		public FormSubmissionEvent(string name) : base("FORM_SUBMITTED") {
			_name = name;
		}

		/// <summary>
		/// The form's name.
		/// </summary>		
		public string Name {
			get { return _name; }
		}

	}

}
