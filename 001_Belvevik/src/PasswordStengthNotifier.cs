/*
 * Re-runs the registration form's password check whenever a watched input changes.
 */
using UnityEngine;

public class PasswordStengthNotifier : MonoBehaviour 
{
	public RegistrationNGUI _registrationForm;

	public void OnInputChanged (UIInput changed)
	{
		_registrationForm.CheckPasswordsOk();
	}
}
