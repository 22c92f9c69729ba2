/*
 * In debug configurations, gives each button in _buttons a generated test account; clicking a
 * button fills the login fields with that account and submits the login. Another button deletes
 * all PlayerPrefs. Start disables the object when the game config is not debug.
 */
using System.Collections.Generic;

using Belvevik.Kotr.Services;

using UnityEngine;

public class DebugAccountLogin : MonoBehaviour 
{
    public class DebugAccountData
    {
        public string email;
        public string name;
        public string password;
    }

    public List<UIImageButton> _buttons;

    public UIInput _nick;
    public UIInput _password;

    private List<DebugAccountData> _data = new List<DebugAccountData>(5);

    public UIImageButton _resetPrefs;

    public LoginNGUI _login;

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
            // Code 65 is 'A', so buttons get the names PlayerA, PlayerB and so on in list order.
            data.name = "Player" + char.ConvertFromUtf32(65 + i);
            data.password = "alongpassword45";
            _data.Add(data);
            i++;
        }

        UIEventListener.Get(_resetPrefs.gameObject).onClick += OnResetPrefsClick;
    }

    public void OnResetPrefsClick(GameObject obj)
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }

    public void OnClick(GameObject obj)
    {
        UIImageButton button = obj.GetComponent<UIImageButton>();
        // Works because Awake added one _data entry per button, in the same order as _buttons.
        int i = _buttons.IndexOf(button);
        DebugAccountData data = _data[i];
        _nick.text = data.email;
        _password.text = data.password;
        _login.Submit();
    }
}
