/*
 * Inspector tool: type a topic ID, press Search to copy that topic's table data from TopicMan into
 * data, or Add to stock it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniLinq;

/// <summary>
/// 開発中に使用する情報を表示するクラス
/// </summary>
public class Debug_TopicController : MonoBehaviour
{
    public string ID;

    [Button("Search", "Search")]
    public int _dummy1;

    public TopicMan.TopicTableData data;

    [Button("Add", "Add")]
    public int _dummy2;

    void Search()
    {

        data = Singleton<TopicMan>.Ins.GetTopicData(ID);

    }

    void Add()
    {
        Singleton<TopicMan>.Ins.AddStockTopic(ID);
    }
}
