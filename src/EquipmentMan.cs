/*
 * Spawns hand-held items onto character joints and routes motion-set commands to them. Each
 * command names an item and a joint. An empty joint sends the command to RoomObject instead;
 * otherwise the item is looked up among those made current by StartEquipment. StartEquipment
 * creates any missing controllers, activates them and records them as current. MotionSetEnd
 * deactivates the current items, destroys every created item and tells RoomObject to finish as
 * well.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;

public class EquipmentMan : MonoBehaviour
{
  public List<EquipmentController> EquipmentList = new List<EquipmentController>();
  public List<EquipmentController> CurrentActiveEquipment = new List<EquipmentController>();

  public float HokanValue;

  private void Awake()
  {

  }

  private void Update()
  {

  }

  /// <summary>
  /// 装備品のモーション処理を開始する。
  /// </summary>
  public void StartEquipment(params KeyValuePair<string, string>[] modelJointPairList)
  {
    // Creation runs first so the lookup below finds items made by this call; pairs with an empty
    // joint are never created.
    CreateEquipController(modelJointPairList.ToList());

    foreach (var pair in modelJointPairList)
    {
      if (!pair.Value.HasValue())
      {
        Singleton<RoomObject>.Ins.StartEquipment(pair.Key);
        continue;
      }

      // Searches EquipmentList rather than the current items, so an item created earlier is
      // reused.
      var equipController = GetEquipment(pair.Key, pair.Value);
      if (equipController == null)
      {
        continue;
      }
      equipController.Activate();
      CurrentActiveEquipment.Add(equipController);
    }
  }

  /// <summary>
  /// 小物のアニメーション再生
  /// </summary>
  public void PlayEquipMotion(string name, string joint, string mot)
  {
    if (!joint.HasValue())
    {
      Singleton<RoomObject>.Ins.PlayEquipMotion(name, mot);
      return;
    }

    // Only items made current by StartEquipment receive commands; others are ignored silently.
    var Equip = GetCurrentEquipment(name, joint);
    if (Equip == null)
    {
      return;
    }
    Equip.PlayAnimatoin(mot);
  }

  /// <summary>
  /// 小物の見た目を変更する情報をセットする
  /// </summary>
  public void SetModelChange(string name, string joint, string motion, float timing, string onparts = "", string offparts = "")
  {
    // There is no RoomObject branch here; the item must be current under the given joint.
    var Equip = GetCurrentEquipment(name, joint);
    if (Equip == null)
    {
      return;
    }
    Equip.SetDispChangeData(motion, timing, onparts, offparts);
  }

  public void StartEquipOnEvent(string name, string joint, string mot)
  {
    if (!joint.HasValue())
    {
      Singleton<RoomObject>.Ins.StartEquipOnEvent(name, mot);
      return;
    }

    var Equip = GetCurrentEquipment(name, joint);
    if (Equip == null)
    {
      return;
    }
    Equip.StartAnimation(mot);
  }

  public void EndEquipOnEvent(string name, string joint)
  {
    if (!joint.HasValue())
    {
      Singleton<RoomObject>.Ins.EndEquipOnEvent(name);
      return;
    }

    var Equip = GetCurrentEquipment(name, joint);
    if (Equip == null)
    {
      return;
    }
    Equip.EndAnimation();
  }

  /// <summary>
  /// モーションセットの切り替わる最後に呼ばれる処理。アクティブな処理終了
  /// </summary>
  public void MotionSetEnd()
  {
    MonitoringSystem.Ins.Log(this, "MotionSetEnd");
    // Deactivate runs before Delete, so each item resets its clip and hides, which also updates
    // RoomObject through SetDisp.
    foreach(var equip in CurrentActiveEquipment)
    {
      equip.Deactivate();
    }

    CurrentActiveEquipment.Clear();
    // Destroys every created item, current or not, and empties the list, so the next
    // StartEquipment spawns fresh copies.
    ResetEquipment();
    Singleton<RoomObject>.Ins.MotionSetEnd();
  }

  public EquipmentController GetEquipment(string PrefabName, string JointNo)
  {
    // Matches the prefab name with its suffix removed and the parent joint's name.
    var Equip = EquipmentList.Find(e => e.EquipName == PrefabName && e.JointName == JointNo);
    if (Equip == null)
    {
      return null;
    }
    return Equip;
  }

  private EquipmentController GetCurrentEquipment(string PrefabName, string JointNo)
  {
    var Equip = CurrentActiveEquipment.Find(e => e.EquipName == PrefabName && e.JointName == JointNo);
    if (Equip == null)
    {
      return null;
    }
    return Equip;
  }

  private void ResetEquipment()
  {
    foreach (var equip in EquipmentList)
    {
      if (equip == null)
      {
        continue;
      }
      equip.Delete();
    }

    EquipmentList.Clear();
  }

  private void RemoveEquipment(string[] motionSetID)
  {
    var ItemDataList = GetItemData(motionSetID);
    foreach (var item in ItemDataList)
    {
      var removeItem = EquipmentList.Find(e => e.EquipName == item.Key && e.JointName == item.Value);
      if (removeItem == null)
      {
        continue;
      }
      removeItem.Delete();
    }
    // Delete uses DestroyImmediate, so removed entries compare equal to null at once and this
    // filter drops them.
    EquipmentList = EquipmentList.Where(e => e != null).ToList();
  }

  private void SetEquipment(string[] motionSetID)
  {
    var ItemDataList = GetItemData(motionSetID);
    CreateEquipController(ItemDataList);
  }

  /// <summary>
  /// Reads the motion-set file line by line and splits each line on plain commas. It keeps rows
  /// whose first column is one of motionSetID and takes up to three item/joint pairs per row, from
  /// columns 15/17, 22/24 and 26/28. Pairs with an empty side, and pairs already seen, are skipped,
  /// so two rows naming the same item and joint yield one pair.
  /// </summary>
  private List<KeyValuePair<string, string>> GetItemData(string[] motionSetID)
  {
    var ItemDataList = new List<KeyValuePair<string, string>>();

    using (var sr = new StreamReader(TextAssetUtility.OpenStream(Singleton<MonitoringExcelData>.Ins.GetMotionSetPath())))
    {
      while (!sr.EndOfStream)
      {
        string line = sr.ReadLine();
        string[] values = line.Split(',');

        var hasDetail = false;
        var id = values[0];
        if (id.HasValue())
        {
          hasDetail = id.IsAny(motionSetID);
        }

        if (!hasDetail)
        {
          continue;
        }

        if (values[15].HasValue() && values[17].HasValue())
        {
          var ItemData = new KeyValuePair<string, string>(values[15], values[17]);
          if (!ItemDataList.Contains(ItemData))
          {
            ItemDataList.Add(ItemData);
          }
        }

        if (values[22].HasValue() && values[24].HasValue())
        {
          var ItemData2 = new KeyValuePair<string, string>(values[22], values[24]);
          if (!ItemDataList.Contains(ItemData2))
          {
            ItemDataList.Add(ItemData2);
          }
        }

        if (values[26].HasValue() && values[28].HasValue())
        {
          var ItemData3 = new KeyValuePair<string, string>(values[26], values[28]);
          if (!ItemDataList.Contains(ItemData3))
          {
            ItemDataList.Add(ItemData3);
          }
        }
      }
    }

    return ItemDataList;
  }

  /// <summary>
  /// Pairs with no joint, or whose joint already has a child with that name, are skipped. Otherwise
  /// the prefab is instantiated from Prefabs/goods/, renamed and parented before AddComponent, so
  /// the controller's Awake reads the clean name and the joint. A failed load is logged and
  /// replaced by an empty GameObject that still gets a controller.
  /// </summary>
  private void CreateEquipController(List<KeyValuePair<string, string>> itemDataList)
  {
    // 生成先
    var modelJoint = GetComponent<ModelJointData>();
    foreach (var data in itemDataList)
    {
      if (!data.Value.HasValue())
      {
        continue;
      }
      var joint = modelJoint.getJoint(data.Value);
      if (joint.FindChild(data.Key) != null)
      {
        continue;
      }

      var asset = AB.AssetBundleManager.LoadAsset("Prefabs/goods/" + data.Key);
      var o = asset != null ? Instantiate(asset) as GameObject : null;
      if (o == null)
      {
        Debug.LogWarning("オブジェクト生成に失敗しました。 Prefabs/goods/" + data.Key );
        o = new GameObject();
      }

      o.name = data.Key;
      o.transform.SetParent(joint,false);
      var controller = o.AddComponent<EquipmentController>();
      EquipmentList.Add(controller);
    }
  }
}
