/*
 * Places a talk button on the canvas near this object's screen position, then makes it
 * interactable only while renderCamera draws this object.
 */
using UnityEngine;

public class TestTargetUI : MonoBehaviour
{
    public Vector2 pos;
    public float adjust;
    public Camera renderCamera;
    private Vector3 screenPos;
    private GameObject talkBtn;
    private int lastDrawnFrame;

	// Use this for initialization
	void Start () 
    {
        float distance = Vector3.Distance(renderCamera.transform.position,transform.position);

        screenPos = renderCamera.WorldToScreenPoint(transform.position);

        // The offset shrinks with distance: with pos.x 50, adjust 2 and distance 10, the button
        // moves 10 pixels right.
        screenPos.x += pos.x / distance * adjust;
        screenPos.y += pos.y / distance * adjust;
        screenPos.z = 0.0f;

        GameObject canvas = GameObject.Find("Canvas");

        talkBtn = (GameObject)GameObject.Instantiate(AB.AssetBundleManager.LoadAsset("Prefabs/UI/talkBtnCtrl"), screenPos, Quaternion.identity);
        talkBtn.transform.SetParent(canvas.transform, true);
    }
	
	// Update is called once per frame
	void Update () 
    {
        if (talkBtn != null && Time.frameCount - lastDrawnFrame > 1)
        {
            talkBtn.GetComponent<UnityEngine.UI.Button>().interactable = false;
        }
	}

    /// <summary>
    /// Unity calls this for each camera about to render this object, so interactable is reset per
    /// camera, and the last camera in a frame decides its value.
    /// </summary>
    void OnWillRenderObject()
    {
        if(Camera.current == renderCamera)
        {
            talkBtn.GetComponent<UnityEngine.UI.Button>().interactable = true;
            lastDrawnFrame = Time.frameCount;

            Debug.Log("screenPos:" + screenPos + "talkBtn" + talkBtn.transform.position + Camera.current);
        }
        else
        {
            talkBtn.GetComponent<UnityEngine.UI.Button>().interactable = false;

            Debug.Log(Camera.current.name);
        }
    }
}
