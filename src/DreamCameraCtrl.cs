/*
 * Drives the dream camera's Animator by building state names from a number or a sleeping posture,
 * and exposes the Camera's screen-ray and world-to-screen conversions for picking and placing
 * things on screen. Awake must run before any call, since every method uses the cached components.
 */
using UnityEngine;

public class DreamCameraCtrl : MonoBehaviour
{
    private Camera CamCamera;
    private Animator CamAnimator;

    /// <summary>
    /// 指定番号のアニメーション再生
    /// </summary>
    public void PlayCamera(string motNo = "00")
    {
        // Example: the default "00" plays "dreamcam00". If layer 0 is already in that state the
        // call returns, so the clip is not restarted.
        string playAnim = "dreamcam" + motNo;
        // 同じアニメーションで再生しない
        if (CamAnimator.GetCurrentAnimatorStateInfo(0).IsName(playAnim))
        {
            return;
        }

        CamAnimator.Play(playAnim);
    }

    /// <summary>
    /// アニメーション再生
    /// 寝姿勢
    /// 開始前か開始後か
    /// </summary>
    public void PlayCamera(DreamPLCtrl.SleepingPosture type, bool isStart)
    {
        string playAnim = "dreamcam";

        DreamPLCtrl.SleepingPosture t = type;

        // The posture's enum value plus one picks the base name, so value 0 gives "dreamcam1". The
        // start flag then adds 0 or 1, giving "dreamcam10" or "dreamcam11". This overload restarts
        // the clip even if it is already playing.
        playAnim += ((int)t + 1).ToString();

        // Personal posture with CharacterNoNow 1 swaps the base name for "dreamcam7", giving
        // "dreamcam70" or "dreamcam71".
        if (type == DreamPLCtrl.SleepingPosture.Personal && Singleton<MainSystem>.Ins.CharacterNoNow == 1)
        {
            playAnim = "dreamcam7";
        }

        if (isStart)
        {
            playAnim += "0";
        }
        else
        {
            playAnim += "1";
        }

        CamAnimator.Play(playAnim);
    }

    /// <summary>
    /// カメラからRayを発射
    /// </summary>
    public Ray GetRay(Vector3 pos)
    {
        return CamCamera.ScreenPointToRay(pos);
    }

    /// <summary>
    /// ワールド座標を2Dに変換
    /// </summary>
    public Vector2 WorldToScreen(Vector3 pos)
    {
        return (Vector2)CamCamera.WorldToScreenPoint(pos);
    }

    void Awake()
    {
        // Both components are read from this same GameObject.
        CamCamera = transform.GetComponent<Camera>();
        CamAnimator = transform.GetComponent<Animator>();

    }

    // Use this for initialization
    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
