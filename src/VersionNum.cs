using UnityEngine;
using TMPro;

public class VersionNum : MonoBehaviour
{

    [SerializeField]
    TextMeshProUGUI m_versionText;

    // Start is called before the first frame update
    void Start()
    {
        // Shows the build's application version and logs it once when the scene starts.
        string version = Application.version;
        m_versionText.text = version;
        Debug.Log(version);
    }
}
