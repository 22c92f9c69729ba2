/*
 * Puts a title and body supplied by the caller into two labels, without localizing either one.
 */
using UnityEngine;

public class EquipmentMessage : MonoBehaviour
{
    [SerializeField]
    private UILabel _messageTitle;
    
    [SerializeField]
    private UILabel _messageBody;
    
    public void SetData(string messageTitle, string messageBody)
    {
        _messageTitle.text = messageTitle;
        _messageBody.text = messageBody;
    }
}
