/*
 * These interfaces extend IEventSystemHandler, so Unity's ExecuteEvents can send their calls to
 * components that implement them; IScroll is a plain interface.
 */
using UnityEngine.EventSystems;

public interface ISceneEventHandler : IEventSystemHandler
{
    void SceneStart();
    void SceneEnd();
}
public interface ITimeChangeHandler : IEventSystemHandler 
{
	void TimeChange(MainSystem.TimeZone zone );
}

public interface IRaycastCollector : IEventSystemHandler
{
	BaseRaycaster Collect();
}

public interface IExcelLoader : IEventSystemHandler
{
	void ExcelInit();
}

public interface IScroll
{
    void OnPostSetupItems();

    void OnUpdateItem( int itemCount, UnityEngine.GameObject obj );
}
