// Stand-in for the Chartboost ads plug-in (Chartboost.CBManager, the component the game adds): shows no ads.
using UnityEngine;

namespace Chartboost
{
	public class CBManager : MonoBehaviour
	{
	}
}
