/*
 * Finds the child named gds_0103_test and, every frame, orbits it about this object's up axis at
 * 30 degrees per second while spinning it about its own up axis at 12 degrees per second.
 */
using UnityEngine;

public class test_AddScript : MonoBehaviour
{
    public GameObject pan;
    public bool _return;
    public int count;

    // Use this for initialization
    void Start()
    {
        pan = transform.FindChild("gds_0103_test").gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        pan.transform.RotateAround(transform.position, transform.up, 30 * Time.deltaTime);
        pan.transform.Rotate(pan.transform.up, 12 * Time.deltaTime);
    }
}
