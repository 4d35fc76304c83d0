/*
 * Keeps every registered LightData in the current time-of-day setting and switched off while its
 * scene lacks focus. LightData components add and remove themselves when enabled or disabled, and
 * time-zone changes arrive through TimeChange. Each of these only raises isNeedUpdate, so the next
 * Update applies the zone once however many changes came in. Update also compares the parent
 * SceneController's IsFocus with the last value seen and pushes any change to every light.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;




public class LightController : Singleton<LightController>,ISceneEventHandler,ITimeChangeHandler
{
    public List<LightData> Lights;
    /// <summary>
    /// Starts true so the first Update applies the current time zone without waiting for a change.
    /// </summary>
    private bool isNeedUpdate=true;
    /// <summary>
    /// Starts true, so a scene that is unfocused at its first Update turns its lights off then.
    /// </summary>
    private bool islocalfocus=true;    

    SceneController _scene;

    public SceneController scene
    {
        get
        {
            // Cached after the first lookup; needs a SceneController on this object or a parent,
            // otherwise scene is null and Update throws.
            _scene = _scene ?? (_scene = GetComponentInParent<SceneController>());
            return _scene;
        }
    }

    
	
    public void Start()
    {
	    
    }

    public void Update()
    {
        if (isNeedUpdate)
        {
            isNeedUpdate = false;
            Refresh();
        }

    if (islocalfocus != scene.IsFocus)
        {
            islocalfocus = scene.IsFocus;
            lightenable = scene.IsFocus;
        }
    }

    /// <summary>
    /// Both and any unlisted zone leave every light in its last loaded setting.
    /// </summary>
    public void Refresh()
    {
        switch (Singleton<MainSystem>.Ins.TimeZoneNow)
        {
            case MainSystem.TimeZone.Morning:
                ChangeMorning();
                break;
            case MainSystem.TimeZone.Afternoon:
                ChangeDaytime();
                break;
            case MainSystem.TimeZone.Night:
                ChangeNight();
                break;
            case MainSystem.TimeZone.Both:
                break;
            default:
                break;
        }



    }
    public void ChangeNight()
    {
        foreach(var data in Lights)
        {
            data.LoadNight();
            
        }
    }
    public void ChangeDaytime()
    {
        foreach (var data in Lights)
        {
            data.LoadDaytime();

        }
    }
    public void ChangeMorning()
    {
        foreach (var data in Lights)
        {
            data.LoadMorning();

        }
    }

    public void AddData(LightData data)
    {
        Lights.Add(data);
        isNeedUpdate = true;
    }
    public void RemoveData(LightData data)
    {
        Lights.Remove(data);
        isNeedUpdate = true;
    }


    /// <summary>
    /// The zone argument is not used; Refresh reads MainSystem's current zone on the next Update.
    /// </summary>
    public void TimeChange(MainSystem.TimeZone zone)
    {
        isNeedUpdate = true;
    }

    /// <summary>
    /// Write-only; each LightData combines this value with its own stored Enable.
    /// </summary>
    public bool lightenable
    {
        set
        {          
            foreach(var light in Lights)
            {
                light.lightenable = value;
            }
        }
    }

    #region ISceneEventHandler implementation

    public void SceneStart()
    {
        // Calling Update here applies a pending refresh and the focus state at scene start.
        Update();       
    }

    public void SceneEnd()
    {

    }

    #endregion
}
