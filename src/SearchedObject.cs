/*
 * SearchedObject is a plain class that declares no members at all.
 */
using UnityEngine;

public class SearchedObject
{
}
