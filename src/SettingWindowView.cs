using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class SettingWindowView : MonoBehaviour
{
    [SerializeField]
    private Localize title;
    [SerializeField]
    private GameObject SettingGo;
    [SerializeField]
    private GameObject developeGoCn;
    [SerializeField]
    private GameObject developeGoEn;
    [SerializeField]
    private Button developBtn;
    [SerializeField]
    private Button threeDBtn;
    [SerializeField]
    private GameObject okBtn;
    [SerializeField]
    private GameObject openIcon;

    GameObject developeGo;

    /// <summary>
    /// Order matters: developeGo must be picked by language before OpenSetting, which deactivates
    /// it.
    /// </summary>
    private void Start()
    {
        developBtn.onClick.AddListener(OpenDevelop);
        SetDevelopeContentByLanguage();
        OpenSetting();
    }

    private void OnDestroy()
    {
        developBtn.onClick.RemoveAllListeners();
        threeDBtn.onClick.RemoveAllListeners();
    }
    
    private void OpenSetting()
    {
        SettingGo.SetActive(true);
        // Only the panel for the current language is toggled; the other language's panel keeps its
        // scene state.
        developeGo.SetActive(false);
        openIcon.SetActive(true);
    }


    private void OpenDevelop()
    {
        developeGo.SetActive(true);
        SettingGo.SetActive(false);
        title.SetTerm("Copyright");
    }

    private void SetDevelopeContentByLanguage()
    {
        // The Chinese credits panel is used only for Simplified Chinese; every other language gets
        // the English one.
        developeGo = LanguageHandler.IsCurrentLanguageZhCn()?developeGoCn:developeGoEn ;
    }
}
