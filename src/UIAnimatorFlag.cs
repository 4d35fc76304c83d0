/*
 * Holds one readable boolean that only FlagOn and FlagOff can change.
 */
using UnityEngine;

public class UIAnimatorFlag : MonoBehaviour
{
    public bool Flag { get; private set; }
    public void FlagOn()
    {
        Flag = true;
    }
    public void FlagOff()
    {
        Flag = false;
    }
}
