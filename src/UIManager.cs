using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public Image connectionStatus;
    public Text statusMessage;
    public void connected(){
        // Renaming these methods would break any Inspector event bindings that refer to them by
        // name.
        connectionStatus.color = Color.green;
        statusMessage.text="Device is conntect";
    }
    public void disconnted(){
        connectionStatus.color = Color.red;
        statusMessage.text="No Device Dected";
    }
}
