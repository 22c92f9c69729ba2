// Stand-in for the Unity Test Tools plug-in's UnityTest.TestResultState (the state of a test result): the
// game only names the type, no state of it.
namespace UnityTest
{
	public enum TestResultState
	{
	}
}
