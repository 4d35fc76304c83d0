/*
 * Moves a near and a far hit collider onto joints of the sleeping character, either at random from
 * the joints a posture allows or at a named joint, and reports where they are. A per-character CSV
 * table read in Start decides which joints each of the five postures allows and where each joint
 * sits in the hierarchy. Awake must allocate the containers first, and the table must be loaded
 * before any placement call, because every joint lookup goes through HitJointPath. It also
 * reparents six fixed range colliders onto their joints once at start. All objects are found
 * relative to this object's parent.
 */
using UnityEngine;
using System.Collections.Generic;

public class DreamColliderCtrl : MonoBehaviour
{
    /// <summary>
    /// Each value is a key into HitJointPath, so it must match the table's first column. From _j014
    /// on, the value no longer equals the digits in the name; _j014 is 13.
    /// </summary>
    public enum JointName
    {
        _j001 = 1,
        _j002 = 2,
        _j003 = 3,
        _j004 = 4,
        _j005 = 5,
        _j006 = 6,
        _j007 = 7,
        _j008 = 8,
        _j009 = 9,
        _j010 = 10,
        _j011 = 11,
        _j012 = 12,
        _j014 = 13,
        _j015 = 14,
        _j018 = 15,
        _j019 = 16,

        Num = 17,
    }

    public enum ColliderType
    {
        Near,
        Far,

        Num,
    }
    private const float NEARHIT_SCALE = 0.2f;
    private const float FARHIT_SCALE = 0.5f;

    /// <summary>
    /// One list per posture, indexed by the posture's int value, holding the table ids of the
    /// joints that posture may use.
    /// </summary>
    private List<int>[] HitJointList;
    /// <summary>
    /// Table id to joint path below PL/hm001/null, filled once in Start.
    /// </summary>
    private Dictionary<int, string> HitJointPath;

    private GameObject[] HitColliderObj;

    /// <summary>
    /// The last posture and joint id placed. The random placement reads them so it does not pick
    /// the same joint twice in a row for one posture.
    /// </summary>
    private DreamPLCtrl.SleepingPosture NowAttachPosture;
    private int NowAttachJointNo;

    /// <summary>
    /// 指定寝姿勢のリストからコライダーをくっつける対象をランダムに決める
    /// </summary>
    public void SetHitColliderRandom(DreamPLCtrl.SleepingPosture type)
    {
        int path = 0;
        do
        {
            // The draw is repeated while it matches the current joint for the same posture; after
            // a posture change the previous joint id may be picked again.
            int randIndex = UnityEngine.Random.Range(0, HitJointList[(int)type].Count);
            path = HitJointList[(int)type][randIndex];
        }
        while (type == NowAttachPosture && path == NowAttachJointNo);

        GameObject joint = GetJointObject(path);

        for (int i = 0; i < (int)ColliderType.Num; i++)
        {
            // Assigning parent keeps the world position, so the collider is then snapped onto the
            // joint. The local scale set below is relative to the joint's own scale.
            HitColliderObj[i].transform.parent = joint.transform;
            HitColliderObj[i].transform.position = joint.transform.position;

            if (i == (int)ColliderType.Near)
            {
                // Near and Far share one centre and differ only in scale, 0.2 against 0.5.
                HitColliderObj[i].transform.localScale = new Vector3(NEARHIT_SCALE, NEARHIT_SCALE, NEARHIT_SCALE);
            }
            else if (i == (int)ColliderType.Far)
            {
                HitColliderObj[i].transform.localScale = new Vector3(FARHIT_SCALE, FARHIT_SCALE, FARHIT_SCALE);
            }
        }

        NowAttachPosture = type;
        NowAttachJointNo = path;
    }

    /// <summary>
    /// 指定寝姿勢の指定ジョイントにコライダーをくっつける
    /// </summary>
    public void SetHitCollider(DreamPLCtrl.SleepingPosture type, JointName joint)
    {
        // Unlike the random variant this may reuse the current joint; the enum value of joint is
        // used directly as the table id.
        GameObject jointObj = GetJointObject((int)joint);

        for (int i = 0; i < (int)ColliderType.Num; i++)
        {
            HitColliderObj[i].transform.parent = jointObj.transform;
            HitColliderObj[i].transform.position = jointObj.transform.position;

            if (i == (int)ColliderType.Near)
            {
                HitColliderObj[i].transform.localScale = new Vector3(NEARHIT_SCALE, NEARHIT_SCALE, NEARHIT_SCALE);
            }
            else if (i == (int)ColliderType.Far)
            {
                HitColliderObj[i].transform.localScale = new Vector3(FARHIT_SCALE, FARHIT_SCALE, FARHIT_SCALE);
            }
        }

        NowAttachPosture = type;
        NowAttachJointNo = (int)joint;

    }

    /// <summary>
    /// 当たり判定のオブジェクトの座標を取得
    /// </summary>
    public Vector3 GetHitColliderPos()
    {
        // Near and Far are always placed at the same joint position, so Near's position stands for
        // both.
        return HitColliderObj[(int)ColliderType.Near].transform.position;
    }

    /// <summary>
    /// 当たり判定の親オブジェクトを返す
    /// </summary>
    private GameObject GetJointObject(int pathNo)
    {
        // The search starts from this object's parent, so PL must be a sibling of this object.
        string path = "PL/hm001/null/" + HitJointPath[pathNo];
        return transform.parent.FindChild(path).gameObject;
    }

    /// <summary>
    /// レンジコライダーの設置
    /// </summary>
    private void SetRangeCollider()
    {
        int[] reangjoint = new int[] 
        { 
            (int)JointName._j001,
            (int)JointName._j004,
            (int)JointName._j006,
            (int)JointName._j007,
            (int)JointName._j010,
            (int)JointName._j011,
        };

        foreach(int jointno in reangjoint)
        {
            string path = HitJointPath[jointno];
            // The last five characters of the joint path name the collider; a path ending in
            // "_j004" looks up "RangeCollider/RangeCollider_j004". Every path must be at least
            // five characters long.
            string colliderpath = "RangeCollider/RangeCollider" + path.Substring(path.Length-5, 5);
            GameObject colliderObj = transform.parent.FindChild(colliderpath).gameObject;

            GameObject jointObj = GetJointObject(jointno);
            colliderObj.transform.parent = jointObj.transform;
            // Only the scale is reset, so the collider keeps its world position after reparenting.
            colliderObj.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }


    /// <summary>
    /// ヒットジョイントのテーブルデータ
    /// </summary>
    private void SetHitJointTableData()
    {
        string android = "_Android";

        // Example: CharacterNoNow 0 reads "Data/07Dream/HitJointTable1_hit1_Android".
        int charNo = Singleton<MainSystem>.Ins.CharacterNoNow + 1;
        System.IO.Stream stream = TextAssetUtility.OpenStream("Data/07Dream/HitJointTable" + charNo + "_hit1" + android);
        using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
        {
            while (reader.EndOfStream == false)
            {
                string line = reader.ReadLine();
                string[] words = line.Split(',');

                int wordNo = 0;
                // Each line is an id, a joint path, then five posture columns, so it needs at
                // least seven comma-separated fields.
                int lineNo = Utility.ParseInt(words[wordNo++]);

                // Dictionary.Add throws on a repeated id, so every id in the table must be unique.
                HitJointPath.Add(lineNo, words[wordNo++]);

                for (int i = 0; i < 5; i++)
                {
                    //装着可能ならリストに追加
                    if (words[wordNo++] != string.Empty)
                    {
                        // Field i+2 stands for posture i; an empty field leaves the joint out of
                        // that posture's list.
                        HitJointList[i].Add(lineNo);
                    }
                }

            }
        }
    }


    void Awake()
    {
        HitJointList = new List<int>[5];
        for (int i = 0; i < 5; i++)
        {
            HitJointList[i] = new List<int>();
        }
        HitJointPath = new Dictionary<int, string>();

        HitColliderObj = new GameObject[(int)ColliderType.Num];
        // Both colliders are siblings of this object, found under its parent.
        HitColliderObj[(int)ColliderType.Near] = transform.parent.FindChild("NearHitCollider").gameObject;
        HitColliderObj[(int)ColliderType.Far] = transform.parent.FindChild("FarHitCollider").gameObject;
    }

    // Use this for initialization
    void Start ()
    {
        // The table must be loaded first, because SetRangeCollider looks up its joint paths in
        // HitJointPath.
        SetHitJointTableData();
        SetRangeCollider();
    }
}
