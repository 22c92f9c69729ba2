/*
 * In debug configurations, fills the registration form with a test account and submits it. The
 * account is either a fixed one tied to a button in _buttons or one built from a random
 * eight-character string via _rndButton. Start disables the object when the game config is not
 * debug.
 */
using System.Collections.Generic;

using UnityEngine;
using Belvevik.Kotr.Services;

public class DebugAccountMaker : MonoBehaviour 
{
    public class DebugAccountData
    {
        public string email;
        public string name;
        public string password;
    }

    public List<UIImageButton> _buttons;

    public UIInput _email;
    public UIInput _nick;
    public UIInput _password;
    public UIInput _password2;

    public UIToggle _checkbox;

    public UIImageButton _rndButton;

    public RegistrationNGUI _reg;

    private List<DebugAccountData> _data = new List<DebugAccountData>(5);

    void Start()
    {
        if (!ClientSingleton.Instance.GameConfig.IsDebug)
        gameObject.SetActive(false);
    }

    void Awake() 
    {
        int i = 0;
        foreach (UIImageButton b in _buttons)
        {
            UIEventListener.Get(b.gameObject).onClick += OnClick;

            DebugAccountData data = new DebugAccountData();
            data.email = "blabla" + i + "@bla.com";
            // Index 0 gives PlayerA, index 1 PlayerB, and the number in the email follows the same
            // index.
            data.name = "Player" + char.ConvertFromUtf32(65 + i);
            data.password = "alongpassword45";
            _data.Add(data);
            i++;
        }

        UIEventListener.Get(_rndButton.gameObject).onClick += OnRndClick;
    }

    public void OnClick(GameObject obj)
    {
        UIImageButton button = obj.GetComponent<UIImageButton>();
        // Relies on _data holding one entry per button, built in Awake in the order of _buttons.
        int i = _buttons.IndexOf(button);
        DebugAccountData data = _data[i];
        _email.text = data.email;
        _nick.text = data.name;
        _password.text = data.password;
        _password2.text = data.password;
        // Both password fields get the same value and the toggle is ticked before Submit runs.
        _checkbox.isChecked = true;
        _reg.Submit();
    }


    string GenerateRandomString(int length)
    {
        string accountName = string.Empty;
        for (int i = 0; i < length; i++)
        {
            // Each character has code floor(26 * r + 65) for a random r between 0 and 1, so the
            // codes start at 65 ('A'); the string is built by repeated concatenation.
            accountName += System.Convert.ToChar(System.Convert.ToInt32(Mathf.Floor(26 * Random.Range(0f, 1f) + 65)));
        }
        return accountName;
    }

    public void OnRndClick(GameObject obj)
    {
        // The same random string serves as the nick and as the local part of the email.
        string rnd = GenerateRandomString(8);
        _email.text = rnd + "@t.com";
        _nick.text = rnd;
        _password.text = "alongpassword45";
        _password2.text = "alongpassword45";
        _checkbox.isChecked = true;
        _reg.Submit();
    }
}
