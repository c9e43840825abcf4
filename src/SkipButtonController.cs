/*
 * Holds a single tutorial skip button that is shown or hidden by alpha and raised to a chosen
 * panel depth while shown. A press goes either to a one-shot callback given by the caller or to
 * the button's own confirmation dialog.
 */
using UnityEngine;

/// <summary>
/// チュートリアルスキップボタンの管理クラス
/// </summary>
public class SkipButtonController : SystemBase<SkipButtonController>
{
    private static readonly int default_depth = 330;

    [SerializeField]
    private UIWidget widget;

    private UIPanel panel;

    public System.Action OnSkipAction;

    /// <summary>
    /// awake
    /// </summary>
    private void Awake()
    {
        // The object gets its own UIPanel at depth 330, and the button starts hidden through
        // SetActive(false).
        panel = gameObject.AddComponent<UIPanel>();
        panel.depth = default_depth;

        widget = gameObject.GetComponentInChildren<UIWidget>();

        SetActive( false );
    }

    /// <summary>
    /// アクティブなディスパッチャにスキップボタンを表示するように要求します
    /// </summary>
    /// <param name='flag'>アクティブ、非アクティブ</param>
    /// <param name='onskip'>自分では解決しない場合の代替えスキップ</param>
    /// <param name='depth'>custumDepth</param>
    public static void SetActive( bool flag, System.Action onskip = null, int depth = 0 )
    {
        Debug.Log( "<color=#fff000>SkipButtonController : {0}/ {1}</color>", flag, Instance );
        if( !Instance || !Instance.widget )
        {
            return;
        }

        // Hidden means alpha 0, not an inactive object; Event_Button_Skip_Common ignores presses
        // while the alpha is 0.
        Instance.widget.alpha = flag ? 1.0f : 0.0f;
        // Each call replaces the callback, so showing without onskip clears an earlier one.
        Instance.OnSkipAction = onskip;

        // A non-positive depth falls back to 330, and hiding always restores 330, e.g.
        // SetActive(true, null, 500) gives 500 and SetActive(false) gives 330.
        int _depth = depth <= 0 ? default_depth : depth;
        Instance.panel.depth = flag ? _depth : default_depth;
    }

    /// <summary>
    /// スキップ機能：自身で解決できないならDelegateが優先
    /// </summary>
    public static void Event_Button_Skip_Common()
    {
        if( !Instance || !Instance.widget || Instance.widget.alpha == 0.0f )
        {
            return;
        }

        if( Instance && Instance.OnSkipAction != null )
        {
            // The callback runs once and is cleared, so the next press opens the built-in dialog
            // unless SetActive supplies a new callback.
            Instance.OnSkipAction();
            Instance.OnSkipAction = null;
        }
        else if( Instance )
        {
            Instance.Event_Button_Skip();
        }
    }

    /// <summary>
    /// 自身で、スキップ機能を処理する
    /// </summary>
    private void Event_Button_Skip()
    {
        // The message is split on commas, and entries 2 and 3 become the right and left button
        // texts.
        string[] btn_caption_array = Messages.get( BackGroundFrame.getInstance().transform, "SkipButtonController.Event_Button_Skip" ).Split( new char[1] { ',' } );
        System.Collections.Generic.Dictionary<DialogController.selector, DialogController.Customize> customize_option = new System.Collections.Generic.Dictionary<DialogController.selector, DialogController.Customize>() {
            {
                DialogController.selector.right_button, new DialogController.Customize () {
                    text = btn_caption_array[2],
                    action = () => {
                        DialogController.setActive(false);
                        // The right button closes the dialog and schedules the boot state; the
                        // left one only closes it.
                        BackGroundFrame.next_state = new LLState_BootFrame(true);
                    }
                }
            }, {
                DialogController.selector.left_button, new DialogController.Customize () {
                    text = btn_caption_array[3],
                    action = () => { DialogController.setActive( false ); }
                }
            },
        };
        DialogController.setActive( btn_caption_array, customize_option, DialogRequestManager.Request.RequestType.message );
    }
}
