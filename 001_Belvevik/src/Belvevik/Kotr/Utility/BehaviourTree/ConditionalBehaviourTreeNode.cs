using System;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
	/// <summary>
	/// Will perform a comparison of values defined for this node against values in the blackboard after Update method is called
	/// If the values are the same, success is returned. Otherwise failure is returned
	/// </summary>
	public class ConditionalBehaviourTreeNode<T, AdditonalInfoType> : IBehaviourTreeNode
		where T : IComparable
		where AdditonalInfoType : IComparable
	{
		protected string _fieldName;
		protected ConditionalTreeNodeComparisonType _comparisonType;
		protected T _comparisonValue;
		protected AdditonalInfoType _additionalInfoValue;

		// used for different behaviours
		protected IBehaviourTreeManager _manager;
		
		public ConditionalBehaviourTreeNode (IBehaviourTreeManager manager, string fieldName, ConditionalTreeNodeComparisonType comparisonType, T comparisonValue, AdditonalInfoType additionalInfo = default(AdditonalInfoType))
		{
			_fieldName = fieldName;
			_comparisonType = comparisonType;
			_comparisonValue = comparisonValue;
			_additionalInfoValue = additionalInfo;

			_manager = manager;
		}

		#region IBehaviourTreeNode implementation
		public virtual BehaviourState Update ()
		{

			return Evaluate() ? BehaviourState.BTN_SUCCESS : BehaviourState.BTN_FAILURE;
		}

		public virtual void ResetState ()
		{

		}
		#endregion

		protected bool Evaluate() {
			// The additional info is passed with the field name to pick the blackboard entry. A
			// missing value, that is null, always evaluates false.
			object result = _manager.GetValueFromBlackboard(_fieldName, _additionalInfoValue);
			if (result == null) {
				return false;
			}
			// The cast throws InvalidCastException if the stored value is not of type T.
			T resultValue = (T) result;
			bool valuesAreEqual = resultValue.Equals(_comparisonValue);
			int comparisonResult = resultValue.CompareTo(_comparisonValue);

			// Evaluate differences depending on type set
			switch(_comparisonType) {
				case ConditionalTreeNodeComparisonType.EQUAL:
					return valuesAreEqual;
				case ConditionalTreeNodeComparisonType.GREATER_THAN:
					return comparisonResult > 0;
				case ConditionalTreeNodeComparisonType.GREATER_THAN_OR_EQUAL:
					// Equality comes from Equals and order comes from CompareTo. Types where these
					// disagree can give inconsistent results between the equal and ordered
					// comparisons.
					return comparisonResult > 0 || valuesAreEqual;
				case ConditionalTreeNodeComparisonType.LESS_THAN:
					return comparisonResult < 0;
				case ConditionalTreeNodeComparisonType.LESS_THAN_OR_EQUAL:
					return comparisonResult < 0 || valuesAreEqual;
				case ConditionalTreeNodeComparisonType.NOT_EQUAL:
					return !valuesAreEqual;
			}
			// Any comparison type not listed above evaluates false.
			return false;
		}
	}
}
