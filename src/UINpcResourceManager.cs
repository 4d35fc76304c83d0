/*
 * Loads every NPC sprite listed in AssetMediator's NpcTexList from asset bundles into one list,
 * spreading the work across frames in a coroutine. Static members on the singleton instance serve
 * these sprites by exact name. Loading starts in Start unless IsCallLoadAtStart is off, in which
 * case StartLoad must be called. IsEndLoad and LoadRate let callers wait for the load or show its
 * progress. ClearResource empties the list, after which SetSprite finds nothing until the next
 * load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AB;
using UnityEngine;
using UnityEngine.UI;

public class UINpcResourceManager : Singleton< UINpcResourceManager > {

    private static readonly String Path = "Textures/Images/NPC/";
    [SerializeField] private Boolean IsCallLoadAtStart = true;

    private Boolean			_IsEndLoad	= false;
    private Single			_LoadRate	= 0f;
    private List<Sprite>	_LoadedSpriteList	= new List< Sprite >();

    /// <summary>
    /// Linear search where the first sprite with that exact name wins; when nothing matches, the
    /// Image is left with no sprite and an error is logged.
    /// </summary>
    public static void SetSprite( ref Image image, String fileName ) {
        image.sprite = Singleton< UINpcResourceManager >.Ins._LoadedSpriteList.FirstOrDefault( s => s.name == fileName );

        if ( image.sprite == null ) { Debug.LogError( "UINpcResourceManager SetSprite(): _LoadedSpriteList not found existList:" + fileName ); }
    }

    public static Boolean IsEndLoad { get { return Singleton<UINpcResourceManager>.Ins._IsEndLoad; } }
    public static Single LoadRate { get { return Singleton<UINpcResourceManager>.Ins._LoadRate; } }

    public static void StartLoad() {
        Singleton<UINpcResourceManager>.Ins.StartCoroutine(Singleton<UINpcResourceManager>.Ins.LoadSprite());
    }

    public static void ClearResource() {
        Singleton<UINpcResourceManager>.Ins._LoadedSpriteList.Clear();
        Singleton<UINpcResourceManager>.Ins._IsEndLoad = false;
    }

    private void Awake() {
        DestroyIfHaveInstance();
        // Unity keeps only root objects across scene loads, so a parented instance lives only as
        // long as its scene.
        if ( transform.parent == null ) DontDestroyOnLoad( gameObject );
    }

    private void Start() {
        if ( IsCallLoadAtStart == false ) { return; }

        StartCoroutine( LoadSprite() );
    }

    IEnumerator LoadSprite() {
        _IsEndLoad = false;
        _LoadRate = 0f;
        // A new list replaces the old one, so sprites from any earlier load are dropped and
        // SetSprite sees only the entries added so far.
        _LoadedSpriteList = new List< Sprite >();

        yield return null;

        AssetMediator.ResourceList list = AssetMediator.GetResourceList();

        List<String> npcTexList = list.NpcTexList;
        Int32 length			= npcTexList.Count;
        Single lengthFloat		= length;

        var time		= Time.realtimeSinceStartup;
        // Loading continues within a frame until more than 1/30 s has passed since the last yield,
        // then hands the frame back.
        var oneframe	= 1f/30f;

        for ( Int32 i = 0 ; i < length ; i++ ) {
            Sprite sprite = AssetBundleManager.LoadAsset< Sprite >( Path + npcTexList[ i ] );
            _LoadedSpriteList.Add( sprite );
            // The rate counts only items already finished, so with 4 sprites it reads 0, 0.25, 0.5
            // and 0.75, and reaches 1 only after the loop; with an empty list the loop is skipped.
            _LoadRate = i / lengthFloat;
            if( (Time.realtimeSinceStartup - time) > oneframe ) {
                time = Time.realtimeSinceStartup;
                yield return null;
            }
        }

        yield return null;

        _IsEndLoad	= true;
        _LoadRate	= 1;
    }
}
