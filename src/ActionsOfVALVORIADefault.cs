/*
 * Carries one loaded scene record into the running scene, reading the shared static fields on
 * VALVORIA (the current record, the newly created object, its parent and loader) at the moment
 * each method runs. setLLState picks one state for BackGroundFrame and builds it by reflection
 * from "TypeName, argument" text. OnLoad sends the record's load message up to the parent
 * transform. PostAction then applies a fixed series of optional settings, each skipped when its
 * field is null or zero. When a message target named by the record cannot be found yet, PostAction
 * stops early and a coroutine finishes the last steps once that target appears.
 */
using UnityEngine;
using UnityExtends;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Applies one loaded scene record (VALVORIA.element) to the object just created (VALVORIA.newpref).
/// </summary>
public class ActionsOfVALVORIADefault : IActionsOfVALVORIA
{
    public override void setLLState()
    {
        UriElement element = VALVORIA.element;
        // Only the first non-null field among next_state, additive_state and additive_sequence is
        // used; a record with both next_state and additive_state sets only next_state.
        if (element.next_state != null)
        {
            BackGroundFrame.next_state = ActivateClasses<ILocationLoaderOnState>(element.next_state);
        }
        else if (element.additive_state != null)
        {
            BackGroundFrame.additive_state = ActivateClasses<ILocationLoaderOnState>(element.additive_state);
        }
        else if (element.additive_sequence != null)
        {
            // additive_sequence is a bare integer: " 3 " is trimmed and parsed to 3, while
            // non-numeric text makes int.Parse throw a FormatException.
            BackGroundFrame.additive_state =
            new LLState_VSequence(int.Parse(element.additive_sequence.Trim()));
        }
    }
    /// <summary>
    /// Splits the text at commas: the first piece is the type name, and the second piece, if
    /// present, becomes the single string constructor argument. Further pieces are ignored, so
    /// "Foo, bar, baz" becomes createInstance&lt;T&gt;("Foo", ["bar"]).
    /// </summary>
    private T ActivateClasses<T>(string state_request_source) where T : class
    {
        var param = state_request_source.Split(',');
        return MyRefretion.createInstance<T>(param[0].Trim(),
            param.Length > 1 ? new object[] { param[1].Trim() } : new object[] { });
    }

    public override void OnLoad()
    {
        UriElement diffElement = VALVORIA.element;
        if (diffElement.OnLoad != null)
        {
            VALVORIASendMessageTelegram messageEvent = new VALVORIASendMessageTelegram
            {
                gameObject = VALVORIA.newpref, element = diffElement,
                Parameter = diffElement.SendMessage_Parameter,
            };

            // With no options text the receiver is required; otherwise the text is parsed as a
            // SendMessageOptions member name.
            SendMessageOptions opt = diffElement.SendMessage_Options == null ? SendMessageOptions.RequireReceiver :
                MyRefretion.parseEnum<SendMessageOptions>(diffElement.SendMessage_Options);
            // The message goes to the parent transform, not the new object; the telegram carries
            // the new object and the record so the receiver can reach both.
            VALVORIA.parent_transform.SendMessage(diffElement.OnLoad, messageEvent, opt);            
        }
    }

    public override void PreAction()
    {
    }
    public override void PostAction()
    {
        UriElement element = VALVORIA.element;
        var thisgo = VALVORIA.newpref;

        //---------コンポーネントの追加
        if (element.Component != null)
        {
            // Component holds comma-separated type names; a name is added only when GetComponent
            // finds none, so a name listed twice, or one already on the object, yields one
            // component.
            var array = element.Component.Split(',');

            foreach (var item in array)
            {
                var compName = item.Trim();
                Component comp = VALVORIA.GetComponent(compName);
                if (comp == null)
                {
                    VALVORIA.AddComponent(compName);
                }
            }
        }

        //---------カラーの指定
        if (element.color != null)
        {
            // Only the first Renderer found among the children is tinted, and reading .material
            // gives that renderer its own material instance.
            var rend = VALVORIA.GetComponentInChildren<Renderer>();
            if (rend != null)
            {
                rend.material.color = ILoadJsonsUserConverter.ParseColor(element.color);
            }
        }

        //---------マテリアルの指定
        if (element.material != null)
        {
            var rend = VALVORIA.GetComponentInChildren<Renderer>();
            if (rend != null)
            {
                // The path is relative to a Resources folder; if nothing loads or the asset is not
                // a Material, the as-cast gives null and that null is assigned.
                rend.material = Resources.Load(element.material) as Material;
            }
        }

        //---------Depthの指定
        if (element.Depth != 0)
        {
            // A value of 0 counts as unset, so a camera depth of exactly 0 can never be applied
            // from a record.
            var cam = VALVORIA.GetComponentInChildren<Camera>();
            if (cam != null) cam.depth = element.Depth;
        }

        //---------CameraSizeの指定
        if (element.CameraSize != 0)
        {
            var cam = VALVORIA.GetComponentInChildren<Camera>();

            // The same number means different things by projection: 5 on an orthographic camera
            // sets a half-height of 5 world units, while on a perspective camera it sets a
            // 5-degree field of view.
            if (cam != null && cam.orthographic)
                cam.orthographicSize = element.CameraSize;
            else if (cam != null && !cam.orthographic)
                cam.fieldOfView = element.CameraSize;
        }

        //---------タグ付け
        if (element.Tag != null)
        {
            thisgo.tag = element.Tag;
        }

        //---------レイヤー付け
        if (element.Layer != null)
        {
            NGUITools.SetLayer(thisgo, LayerMask.NameToLayer(element.Layer));
        }

        //---------アクティブ状態
        if (element.SetActive != null)
        {
            // Only the exact lowercase text "true" activates the object; any other text, including
            // "True", deactivates it.
            thisgo.SetActive(element.SetActive == "true");
        }
        //---------アニメーション
        if (element.Animation != null)
        {
            // "false" stops and "true" plays the default clip; any other text is played as a clip
            // name.
            if (element.Animation == "false")
            {
                VALVORIA.GetComponentInChildren<Animation>().Stop();
            }
            else if (element.Animation == "true")
            {
                VALVORIA.GetComponentInChildren<Animation>().Play();
            }
            else
            {
                VALVORIA.GetComponentInChildren<Animation>().Play(element.Animation);
            }
        }
        //---------アニメータ
        if (element.Animator != null)
        {
            // "true" passes a null state name; any other text is played as an Animator state name.
            VALVORIA.GetComponentInChildren<Animator>().Play(element.Animator == "true" ? null : element.Animator);
        }

        //---------オーディオソース
        if (element.AudioSource != null)
        {
            // A new AudioSource is added on every pass; an existing one is not reused.
            var audio = VALVORIA.AddComponent<AudioSource>();
            if (element.assetbundle != null)
            {
                var fact = new FactoryAssetFromAssetBundle<AudioClip>();
                audio.clip = fact.load(element.assetbundle, element.AudioSource);
            }
            else
            {
                // Without an asset bundle the clip path is the loader's base directory followed by
                // the record's name.
                audio.clip = FactoryPrefab.Load<AudioClip>(VALVORIA.loadprefab.basedirectory + element.AudioSource);
            }

            if (element.AudioSource_channel != null)
            {
                var channel = MyRefretion.parseEnum<AudioSetting.Channel>(element.AudioSource_channel);
                AudioSetting a_set = MyConfigure.Audios[channel];

                audio.volume = a_set.volume;
                audio.loop = a_set.loop;
                audio.priority = a_set.priority;
            }

            // This runs after the channel settings, so an explicit loop value overrides the
            // channel's; bool.Parse ignores case and throws on any text other than true or false.
            if (element.AudioSource_loop != null)
            {
                audio.loop = bool.Parse(element.AudioSource_loop);
            }
        }

        //---------メッセージの送信
        if (element.SendMessage != null
            || element.BroadcastMessage != null
            || element.SendMessageValue != null
            )
        {
            // A nonzero parent level selects an ancestor of VALVORIA.mTransform through
            // LoadUri.getParent, for example 2 with getParent(2, ...). At level 0, a missing
            // target name selects the new object itself, and a given name is looked up with
            // GameObject.Find, which only finds active objects.
            var _tgt = element.SendMessage_Target_Parent == 0 ?
            (element.SendMessage_Target == null) ? thisgo : GameObject.Find(element.SendMessage_Target) :
            LoadUri.getParent(element.SendMessage_Target_Parent, VALVORIA.mTransform).gameObject;

            // A null target can only come from the name lookup, so the wait is handed to a
            // coroutine, and the return skips the remaining steps here because the coroutine runs
            // them after sending.
            if (_tgt == null)
            {
                StartOtherPrefabSetReadyCoroutine(_tgt, thisgo, element);
                return;
            }
            else
            {
                SetSendMessageTelegram(_tgt, thisgo, element);
            }
        }
        //---------NGUI
        foreach (var cam in VALVORIA.GetComponentsInChildren<UICamera>(true))
        {
            // The true argument includes inactive children, so disabled UI cameras also get the
            // setting.
            cam.allowMultiTouch = LoaderSetting.instance.Ngui_allowMultiTouch;
        }
        //---------エレメント（URIレコード）を配置する
        if (element.SetElement)
        {
            var uh = VALVORIA.AddComponent<UriElementHolder>();
            uh.element = element;
        }
        //---------破棄する
        if (element.Destroy)
        {
            // Unity delays the destruction to the end of the frame, so the recursive tag step
            // below still reaches this object.
            GameObject.Destroy(thisgo);
        }
        //---------タグのリカーシブへ
        if (element.TagRecursive != null)
        {
            thisgo.SetTagRecursively(element.TagRecursive);
        }
    }
    private void SetSendMessageTelegram(GameObject _tgt,GameObject _newpref,UriElement _element)
    {
        var messageEvent =
            new VALVORIASendMessageTelegram()
            {
                gameObject = _newpref,
                element = _element,
                Parameter = _element.SendMessage_Parameter
            };
        SendMessageOptions opt = _element.SendMessage_Options == null ? SendMessageOptions.RequireReceiver :
                MyRefretion.parseEnum<SendMessageOptions>(_element.SendMessage_Options);
        // Only one message is sent, in this order of preference: broadcast, then send, then typed
        // value. The target is activated first so that its components can receive it.
        if (!string.IsNullOrEmpty(_element.BroadcastMessage))
        {
            _tgt.SetActive(true);
            _tgt.BroadcastMessage(_element.BroadcastMessage, messageEvent, opt);
        }
        else if (!string.IsNullOrEmpty(_element.SendMessage))
        {
            _tgt.SetActive(true);
            _tgt.SendMessage(_element.SendMessage, messageEvent, opt);
        }
        else if (!string.IsNullOrEmpty(_element.SendMessageValue))
        {
            // The format is "Method,type,value", so "SetSpeed,float,1.5" sends 1.5f to SetSpeed.
            // The pieces are not trimmed, so " float" with a leading space matches no case and
            // nothing is sent, and an unlisted type also sends nothing.
            string[] param = _element.SendMessageValue.Split(',');
            _tgt.SetActive(true);
            switch (param[1])
            {
                case "bool":
                    _tgt.SendMessage(param[0], bool.Parse(param[2]), opt); break;
                case "string":
                    _tgt.SendMessage(param[0], param[2], opt); break;
                case "int":
                    _tgt.SendMessage(param[0], int.Parse(param[2]), opt); break;
                case "float":
                    _tgt.SendMessage(param[0], float.Parse(param[2]), opt); break;
            }
        }
    }


    private void StartOtherPrefabSetReadyCoroutine(GameObject _tgt, GameObject _newpref, UriElement _element)
    {
        // The coroutine runs on the BackGroundFrame instance rather than on the new object, which
        // the record may destroy.
        LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(OtherPrefabSetReadyCoroutine(_tgt, _newpref, _element));
    }

    private IEnumerator OtherPrefabSetReadyCoroutine(GameObject _tgt, GameObject _newpref, UriElement _element)
    {
        // Searches by name once per frame, at the end of the frame, until an object is found; the
        // _tgt passed in is replaced by each search.
        while (true)
        {
            _tgt = GameObject.Find(_element.SendMessage_Target);
            if (_tgt != null) break;
            yield return new WaitForEndOfFrame();
        }
        SetSendMessageTelegram(_tgt, _newpref, _element);
        // Repeats the final steps of PostAction, which it skipped, but reads VALVORIA as it stands
        // when the target is found.
        foreach (var cam in VALVORIA.GetComponentsInChildren<UICamera>(true))
        {
            cam.allowMultiTouch = LoaderSetting.instance.Ngui_allowMultiTouch;
        }
        //---------エレメント（URIレコード）を配置する
        if (_element.SetElement)
        {
            var uh = VALVORIA.AddComponent<UriElementHolder>();
            uh.element = _element;
        }
        //---------破棄する
        if (_element.Destroy)
        {
            GameObject.Destroy(_newpref);
        }
        //---------タグのリカーシブへ
        if (_element.TagRecursive != null)
        {
            _newpref.SetTagRecursively(_element.TagRecursive);
        }
    }
}
