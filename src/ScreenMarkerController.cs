/*
 * Collects on-screen marker objects and two screen rectangles, area and viewport, from a UI
 * container found under this object's parent. It also offers helpers for screen size, screen
 * centre, scale ratio and the camera-to-marker distance. Start launches a coroutine that waits
 * frame by frame until the container can be found, then builds both dictionaries: marker names key
 * MarkerInfo entries, and each rectangle is stored as edge coordinates in the container's local
 * space. Until that has run both dictionaries are null, so the marker methods depend on it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ScreenMarkerController : SystemBase<ScreenMarkerController>
{
    public enum SCREEN_TYPE
    {
        area = 0,
        viewport,
    }
    /// <summary>
    /// Keyed by marker object name; a later child with the same name replaces the earlier one.
    /// </summary>
    private Dictionary<string, MarkerInfo> m_marker_infos = null;
    /// <summary>
    /// Holds at most one entry per SCREEN_TYPE, and viewport may share area's object.
    /// </summary>
    private Dictionary<SCREEN_TYPE, ScreenControllInfo> m_screen_controll_infos = null;

    private Vector2 m_screen_size = Vector2.zero;
    private Vector2 m_center_position = Vector2.zero;
    public Vector2 ScreenSize
    {
        get
        {
            // Re-read from Screen on every access, so resolution changes are picked up.
            if( m_screen_size.x.Equals( Screen.width ) == false )
            {
                m_screen_size.x = Screen.width;
            }
            if( m_screen_size.y.Equals( Screen.height ) == false )
            {
                m_screen_size.y = Screen.height;
            }

            return m_screen_size;
        }
    }

    public Vector2 CenterPosition
    {
        get
        {
            // Half of ScreenSize, e.g. 1280x720 gives (640, 360).
            if( m_center_position.x.Equals( ScreenSize.x / 2.0f ) == false )
            {
                m_center_position.x = ScreenSize.x / 2.0f;
            }
            if( m_center_position.y.Equals( ScreenSize.y / 2.0f ) == false )
            {
                m_center_position.y = ScreenSize.y / 2.0f;
            }
            return m_center_position;
        }
    }

    private float m_ratio;
    public float Ratio
    {
        get
        {
            // Scale from real pixels to the manual width, e.g. a manual width of 1280 on a
            // 1920-wide screen gives about 0.667.
            float _ratio = LoaderSetting.instance.screen_manualWidth;
            if( m_ratio.Equals( _ratio / ScreenSize.x ) == false )
            {
                m_ratio = _ratio / ScreenSize.x;
            }

            return m_ratio;
        }
    }

    private Transform m_screen_transform = null;

    private Vector3 m_camera_position
    {
        get
        {
            // Height is zeroed so distances are measured on the ground plane only.
            Vector3 pos = ObjectCamera.Fieldbox.transform.position;
            pos.y = 0;
            return pos;
        }
    }

    private Vector3 m_camera_marker_position
    {
        get
        {
            if( FieldInterface.getInstance() == null ||
                FieldInterface.getInstance().m_camera_marker == null )
            {
                // Without a field interface or marker the origin is used, so m_camera_distance
                // becomes the camera's horizontal distance from the origin.
                return Vector3.zero;
            }

            Vector3 pos = FieldInterface.getInstance().m_camera_marker.transform.position;
            pos.y = 0;
            return pos;
        }
    }

    private float m_camera_distance
    {
        get
        {
            return Vector3.Distance( m_camera_position, m_camera_marker_position );
        }
    }

    [Serializable]
    public class MarkerInfo
    {
        public GameObject marker_object = null;
        public GameObject effect_object = null;
        public GameObject battle_marker = null;

        public UISprite disp_sprite = null;
        public UISprite effect_sprite = null;
    }

    [Serializable]
    public class ScreenControllInfo
    {
        public float width = 0;         //ビューポート矩形の幅（ピクセル単位）
        public float height = 0;        //ビューポート矩形の高さ（ピクセル単位）
        public float top_edge = 0;      //ビューポート矩形の上端の Y 位置です（ピクセル単位）
        public float under_edge = 0;    //ビューポート矩形の下端の Y 位置です（ピクセル単位）
        public float right_edge = 0;    //ビューポート矩形の右端の X 位置です（ピクセル単位）
        public float left_edge = 0;     //ビューポート矩形の左端の X 位置です（ピクセル単位）
    }

    private void Start()
    {
        //初期化コルーチン
        StartCoroutine( InitializeCorutine() );
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    private IEnumerator InitializeCorutine()
    {
        // The coroutine yields before each lookup, so the first search happens one frame after
        // Start and repeats each frame until the child named PrefabPath.screen_parent exists.
        while( m_screen_transform == null )
        {
            yield return true;
            m_screen_transform = this.transform.parent.FindChild( PrefabPath.screen_parent );
        }

        InitilizeScreenMarkerInfo();
    }

    /// <summary>
    /// スクリーンマーカーの情報初期化
    /// </summary>
    private void InitilizeScreenMarkerInfo()
    {
        // 子オブジェクトを探索するためにActive化
        m_screen_transform.gameObject.SetActive( true );

        m_marker_infos = new Dictionary<string, MarkerInfo>();
        m_screen_controll_infos = new Dictionary<SCREEN_TYPE, ScreenControllInfo>();

        // ActiveなGameObjectのみ取得可能
        foreach( Transform screen_child in m_screen_transform.GetComponentsInChildren<Transform>() )
        {
            //ビューポート情報(親が有)はスキップ
            if( screen_child.parent.Equals( m_screen_transform ) == false )
            {
                // Only direct children of the container are used; nested objects and the container
                // itself, which GetComponentsInChildren also returns, are skipped.
                continue;
            }

            //スクリーン制御用情報の設定
            ScreenControllInfo screen_controll_info;
            if( screen_child.name.Equals( SCREEN_TYPE.area.ToString() ) )
            {
                // A second child named area is ignored, so the first one wins; viewport follows
                // the same rule.
                if( m_screen_controll_infos.ContainsKey( SCREEN_TYPE.area ) )
                {
                    continue;
                }

                UIWidget uiwidget = screen_child.GetComponent<UIWidget>();
                screen_controll_info = new ScreenControllInfo();
                screen_controll_info.width = uiwidget.width;
                screen_controll_info.height = uiwidget.height;
                // Edges are the centre plus or minus half the size, e.g. a 1000x600 widget at
                // local (20, -10) gives top 290, under -310, left -480 and right 520.
                screen_controll_info.top_edge = ( screen_controll_info.height / 2 ) + screen_child.transform.localPosition.y;
                screen_controll_info.under_edge = -( screen_controll_info.height / 2 ) + screen_child.transform.localPosition.y;
                screen_controll_info.left_edge = -( screen_controll_info.width / 2 ) + screen_child.transform.localPosition.x;
                screen_controll_info.right_edge = ( screen_controll_info.width / 2 ) + screen_child.transform.localPosition.x;
                m_screen_controll_infos.Add( SCREEN_TYPE.area, screen_controll_info );
            }
            else if( screen_child.name.Equals( SCREEN_TYPE.viewport.ToString() ) )
            {
                if( m_screen_controll_infos.ContainsKey( SCREEN_TYPE.viewport ) )
                {
                    continue;
                }

                UIWidget uiwidget = screen_child.GetComponent<UIWidget>();
                screen_controll_info = new ScreenControllInfo();
                screen_controll_info.width = uiwidget.width;
                screen_controll_info.height = uiwidget.height;
                screen_controll_info.top_edge = ( screen_controll_info.height / 2 ) + screen_child.transform.localPosition.y;
                screen_controll_info.under_edge = -( screen_controll_info.height / 2 ) + screen_child.transform.localPosition.y;
                screen_controll_info.left_edge = -( screen_controll_info.width / 2 ) + screen_child.transform.localPosition.x;
                screen_controll_info.right_edge = ( screen_controll_info.width / 2 ) + screen_child.transform.localPosition.x;
                m_screen_controll_infos.Add( SCREEN_TYPE.viewport, screen_controll_info );
            }
            else
            {
                // Every other direct child becomes a marker and is hidden after being recorded.
                SetMarkerInfo( screen_child.gameObject );
                screen_child.gameObject.SetActive( false );
            }
        }

        //ビューポート情報がなければarea情報をコピー
        if( !m_screen_controll_infos.ContainsKey( SCREEN_TYPE.viewport ) )
        {
            // Viewport then refers to the same ScreenControllInfo object as area; without an area
            // child this lookup throws KeyNotFoundException.
            ScreenControllInfo screen_controll_info = m_screen_controll_infos[SCREEN_TYPE.area];
            m_screen_controll_infos.Add( SCREEN_TYPE.viewport, screen_controll_info );
        }
    }

    /// <summary>
    /// マーカー先の情報の初期化
    /// </summary>
    private void SetMarkerInfo( GameObject obj )
    {
        // 重複チェック
        if( m_marker_infos.ContainsKey( obj.name ) )
        {
            // With duplicate names the earlier entry is removed so the later object replaces it.
            Debug.LogWarning( "{0} is a duplicate. {0} is remove.", obj.name );
            m_marker_infos.Remove( obj.name );
        }

        // インスタンス生成
        MarkerInfo marker_info = new MarkerInfo();

        // エフェクトのゲームオブジェクトを取得
        marker_info.marker_object = obj;
        // Each marker needs children named base and eff; battlemark is optional and stays null
        // when absent.
        marker_info.disp_sprite = obj.transform.Find( "base" ).gameObject.GetComponent<UISprite>();
        marker_info.effect_object = obj.transform.Find( "eff" ).gameObject;

        // エフェクトのゲームオブジェクトからUISpriteを取得
        marker_info.effect_sprite = marker_info.effect_object.GetComponent<UISprite>();

        // バトルマーカーを取得
        if( obj.transform.Find( "battlemark" ) != null )
        {
            marker_info.battle_marker = obj.transform.Find( "battlemark" ).gameObject;
        }

        // マーカーの情報をリストに格納
        m_marker_infos.Add( obj.name, marker_info );
    }

    /// <summary>
    /// Screenの制御モードを変更
    /// </summary>
    public void ChangeActiveMode( bool is_active )
    {
        // Toggles the whole container, markers and rectangle objects included.
        m_screen_transform.gameObject.SetActive( is_active );
    }

    /// <summary>
    /// スクリーンマーカーの情報初期化
    /// </summary>
    public void ResetMarkerInfo()
    {
        if( m_marker_infos != null )
        {
            // Clears only the lookup table and leaves the marker objects themselves as they are.
            m_marker_infos.Clear();
        }
    }

    /// <summary>
    /// すべてのマーカーのアクティブ状態を一括設定
    /// </summary>
    public void ChangeAllMarkerActive(bool is_active)
    {
        // Needs the initialization coroutine to have created the dictionary first.
        foreach (MarkerInfo marker_info in m_marker_infos.Values)
        {
            if (marker_info != null && marker_info.marker_object != null)
            {
                marker_info.marker_object.SetActive(is_active);
            }
        }
    }
}
