/*
 * Runs the respawn countdown panel on top of the balloon view's countdown. On enable it blocks and
 * cancels return-to-base, then restarts the balloon at RESPAWN_WAIT_TIME. When the balloon is
 * disabled, it re-enables return-to-base, respawns the playable character at the base master and
 * hides this panel. If no balloon view is found, enabling does nothing.
 */
using UnityEngine;

public class UIViewByRespawnPlayer : UIViewBase
{
    private UIViewByBallon _Ballon;

    private void Awake()
    {
        if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance())
        {
            return;
        }

        EnableCallback = obj =>
        {
            //吹き出しのオブジェクトがnullだったら、戦闘司令画面ではないと判定して処理を返す
            if (_Ballon == null)
            {
                _Ballon = SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByBallon>();
                if (_Ballon == null)
                {
                    return;
                }
            }

            //このパネルが出ているうちは本拠地帰還ボタンは反応しない
            UIViewByReturnMaster.ReturnInvalid = true;

            //本拠地帰還ボタンが押されていたら処理を解除し、レーダー画面に遷移
            UIViewByReturnMaster resp = SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByReturnMaster>();
            if (resp != null)
            {
                resp.ReturnCancel();
            }

            //吹き出しを消させ、カウントダウンをリセットさせる
            _Ballon.GetParent().gameObject.SetActive(false);
            _Ballon.GetParent().gameObject.SetActive(true);
            _Ballon.DisableCallback = null;
            _Ballon.SetActive(false);

            // The callback captures this view so it can hide it after the respawn. It returns
            // early if there is no player manager or no playable character.
            var comp = this;
            _Ballon.DisableCallback = _ =>
            {
                //Playerが存在しない時点でreturn
                if (SingletonByMonoBehaviour<ObjectPlayer>.HasInstance() == false ||
                    SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar == null)
                {
                    return;
                }

                //本拠地ボタンを使えるようにし、repawnBaseMasterを呼ぶ
                UIViewByReturnMaster.ReturnInvalid = false;

                //本拠地に戻してよい時、本拠地(母艦)に戻す
                SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.RespawnBasemaster(false);

                comp.SetActive(false);
            };

            //カウントダウンを開始する
            NotUsed = false;
            _Ballon.CountDownNumber = BattleDefine.RESPAWN_WAIT_TIME;
            _Ballon.SetActive(true);

        };

        SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);
        UIObject = gameObject;
        // NotUsed starts true and is cleared when the countdown starts.
        NotUsed = true;
    }
}
