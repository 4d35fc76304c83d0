/*
 * Marks a child of a scene whose object SceneController leaves active when the scene is hidden,
 * such as the messenger that keeps its conversation advancing.
 */
using UnityEngine.EventSystems;

/// <summary>
/// シーン非表示時に無効にしない
/// </summary>
public interface ISceneDisableCansel : IEventSystemHandler
{
}
