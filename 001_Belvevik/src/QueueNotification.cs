/*
 * Holds a label reference for a queue notification and has no behaviour of its own.
 */
using UnityEngine;

public class QueueNotification : MonoBehaviour
{
	public UILabel Text;
}
