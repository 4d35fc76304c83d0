/*
 * Empty marker attribute; it carries no values and only tags a field.
 */
using UnityEngine;


public class DisableAttribute : PropertyAttribute
{
}
