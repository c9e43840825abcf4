/*
 * Drives one stamp button in the picker. It shows its MstStamp's sprite and, for pad selection,
 * scales that sprite by the button's hover factor or back. On click it plays the stamp through
 * UIViewByChat.
 */
using UnityEngine;

public class StampListItem : MonoBehaviour
{
    private UISprite _Sprite;
    private MstStamp _Stamp = null;
    private UIButtonScale _BtnScale;
    private Vector3 _Scale;

    public MstStamp Stamp
    {
        get { return _Stamp; }
        set
        {
            if (_Sprite == null)
            {
                _Sprite = gameObject.GetComponentFromTarget<UISprite>("stamp", true, false);
            }

            // The object casts force a reference comparison, so setting the same stamp again does
            // nothing.
            if ((object)_Stamp == (object)value) { return; }
            _Stamp = value;

            // 画像サイズを覚えておく
            _Scale = _Sprite.transform.localScale;

            // 画像変更処理
            ChangeStampSprite(_Stamp.img);
        }
    }

    private void ChangeStampSprite(string name)
    {
        if(_Sprite == null)
        {
            return;
        }

        UtilityUI.SetStamp(_Sprite, _Stamp.index);
    }

    // 選択状態になったとき又は外れたとき
    public void Select(bool isSelect)
    {
        // ボタンを操作する
        if (_BtnScale == null)
        {
            _BtnScale = gameObject.GetComponent<UIButtonScale>();
        }

        if (_BtnScale)
        {
            // Tweens to the recorded scale times the hover factor when selected, and back to the
            // recorded scale when not. For example, base (1,1,1) with hover (1.1,1.1,1) gives
            // (1.1,1.1,1).
            TweenScale ts = TweenScale.Begin(_Sprite.gameObject, _BtnScale.duration, isSelect ? Vector3.Scale(_Scale, _BtnScale.hover) : _Scale);
            ts.method = UITweener.Method.EaseInOut;
        }
    }

    // 選択状態の変更
    public void ButtonScaleEnabled(bool isEnable)
    {
        if (_BtnScale)
        {
            _BtnScale.enabled = isEnable;
        }
    }

    /// <summary>
    /// Goes through the chat view singleton, which shows the stamp locally and also broadcasts it.
    /// </summary>
    public void OnClick()
    {
        // スタンプを再生する
        UIViewByChat.Instance.SetPlayerStamp(_Stamp.index);
    }

    public void Awake()
    {
        if(_Stamp == null)
        {
            gameObject.GetComponentFromTarget<UISprite>("stamp", true, false);
        }

        // ボタンを操作する
        if (_BtnScale == null)
        {
            _BtnScale = gameObject.GetComponent<UIButtonScale>();
        }
    }
}
