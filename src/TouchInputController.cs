/*
 * Component that owns one TouchInputControllerImpl and advances it once per frame.
 */
using UnityEngine;
using Lock;

public class TouchInputController : MonoBehaviour
{
    private TouchInputControllerImpl _impl = new TouchInputControllerImpl();
    void Start()
    {

    }

    void Update()
    {
        _impl.Update();
    }
}
