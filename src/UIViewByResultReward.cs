/*
 * Shows a battle's rewards: currency amounts, a container icon and name, and the names for four
 * vip slots. Initilaze looks up the widgets, blanks their text, hands the view to ResultController
 * and hides it. SetUp later fills everything from ResultController.Instance.BattleResult. Any
 * click forwards to ResultController.NextStep. Each time the view is enabled with paid points
 * awarded, its Animator gets the ZG flag.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIViewByResultReward : UIViewBase
{
    UILabel _Label_Metal;
    UILabel _LabelPaidPoint;
    UILabel _Label_Metal_Vip;
    UILabel _Label_Container_Name;
    UISprite _Sprite_Container;

    /// <summary>
    /// VipperList holds the result's vipper names. SpriteArray and VipperNameArray hold the four
    /// slots under result/vip, matched by index.
    /// </summary>
    List<string> VipperList = new List<string>();
    UISprite[] SpriteArray = new UISprite[4];
    UILabel[] VipperNameArray = new UILabel[4];

    public override void Initilaze()
    {
        // Each lookup is skipped when its field is already set, so a second Initilaze keeps the
        // cached widgets. The vip slots below are looked up on every call.
        if (_Label_Metal == null)
        {
            Transform tran_Label = transform.Find("result/point/label_exp");
            if (tran_Label != null)
            {
                _Label_Metal = tran_Label.GetComponent<UILabel>();
                if (_Label_Metal != null)
                {
                    _Label_Metal.text = string.Empty;
                }
            }
        }

        if (_LabelPaidPoint == null)
        {
            _LabelPaidPoint = transform.GetComponentFromTarget<UILabel>("label_zg", false, true);
            if (_LabelPaidPoint != null)
            {
                _LabelPaidPoint.text = string.Empty;
            }
        }

        if (_Label_Metal_Vip == null)
        {
            Transform tran_Label_Vip = transform.Find("result/vip_point/label_get");
            if (tran_Label_Vip != null)
            {
                _Label_Metal_Vip = tran_Label_Vip.GetComponent<UILabel>();
                if (_Label_Metal_Vip != null)
                {
                    _Label_Metal_Vip.text = string.Empty;
                }
            }
        }

        if (_Label_Container_Name == null)
        {
            Transform tran_Label = transform.Find("result/get_item/container/label_get");
            if (tran_Label != null)
            {
                _Label_Container_Name = tran_Label.GetComponent<UILabel>();
                if (_Label_Container_Name != null)
                {
                    _Label_Container_Name.text = string.Empty;
                }
            }
        }

        if (_Sprite_Container == null)
        {
            Transform tran_Container = transform.Find("result/get_item/container");
            if (tran_Container != null)
            {
                _Sprite_Container = tran_Container.GetComponent<UISprite>();
            }
        }

        Transform tran = transform.Find("result/vip");
        if (tran != null)
        {
            Transform tran_Icon = null;
            for (int i = 0; i < SpriteArray.Length; i++)
            {
                // Slot children have two-digit names, so index 0 finds 01 and index 3 finds 04.
                tran_Icon = tran.Find(string.Format("{0:00}", i + 1));
                if (tran_Icon != null)
                {
                    // A slot object without a label_playername child keeps its sprite but has no
                    // name label.
                    SpriteArray[i] = tran_Icon.GetComponent<UISprite>();
                    Transform tran_Player = tran_Icon.FindChild("label_playername");
                    if (null != tran_Player)
                    {
                        VipperNameArray[i] = tran_Player.GetComponent<UILabel>();
                    }
                }
            }
        }

        ResultController.Instance.SetResultReward(this);

        SetActive(false);
    }

    public void SetUp()
    {
        if (_Label_Metal != null)
        {
            _Label_Metal.text = string.Format("{0}メタル", ResultController.Instance.BattleResult.addRarePoint);
        }

        if (_Label_Metal_Vip != null)
        {
            _Label_Metal_Vip.text = string.Format("プレミアム +{0}メタル", ResultController.Instance.BattleResult.vipRarePoint);
        }

        if (_LabelPaidPoint != null)
        {
            _LabelPaidPoint.text = string.Format("ゾイドゴールド +{0}", ResultController.Instance.BattleResult.addPaidPoint);
        }

        if (_Sprite_Container != null)
        {
            // With a containerId of 0 the icon is hidden instead of getting a sprite name.
            if (ResultController.Instance.BattleResult.containerId == 0)
            {
                _Sprite_Container.enabled = false;
            }
            else
            {
                string container = string.Empty;
                // containerType picks the sprite name. An unknown type logs an error and falls
                // back to the same sprite as type 2.
                switch (ResultController.Instance.BattleResult.containerType)
                {
                    case 1: container = "normal_container_01"; break;
                    case 2: container = "normal_container_00"; break;
                    case 3: container = "rare_container_00"; break;
                    case 4: container = "black_container_00"; break;
                    case 5: container = "suparea_container_00"; break;
                    case 6: container = "premium_container_00"; break;
                    default:
                        Debug.LogError(">>>>>不正な値です<<<<<");
                        container = "normal_container_00";
                        break;
                }
                _Sprite_Container.spriteName = container;
            }
        }

        if (_Label_Container_Name != null)
        {
            // The name label is set even when containerId is 0.
            _Label_Container_Name.text = ResultController.Instance.BattleResult.containerName;
        }

        // Without a vipper array, VipperList keeps its earlier contents, which are empty unless
        // SetUp ran before.
        if (ResultController.Instance.BattleResult.vipper != null)
        {
            VipperList = ResultController.Instance.BattleResult.vipper.ToList();
        }

        // Each name lights its slot's sprite and shows its label. Entry i goes directly into slot
        // i of the four-slot arrays.
        for (int i = 0; i < VipperList.Count; i++)
        {
            if (null != SpriteArray[i])
            {
                SpriteArray[i].spriteName = "vip_base_active";
            }

            if (null != VipperNameArray[i])
            {
                VipperNameArray[i].text = VipperList[i];
                VipperNameArray[i].gameObject.SetActive(true);
            }
        }
    }

    private void Awake()
    {
        if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance())
        {
            return;
        }

        UIObject = gameObject;

        BattleUIManager.Instance.RegisterUI(this);
    }

    private void OnClick()
    {
        ResultController.Instance.NextStep();
    }

    void OnEnable()
    {
        //---------------------------------------------------------
        // gzが0なら出来る分けないよ!
        //---------------------------------------------------------
        if (SingletonByMonoBehaviour<ResultController>.HasInstance() == false || ResultController.Instance.BattleResult == null) return;
        // This method only sets the flag and never clears it.
        if (ResultController.Instance.BattleResult.addPaidPoint == 0) return;

        // The Animator on this same object receives the flag; without one, nothing happens.
        Animator anim = base.gameObject.GetComponent<Animator>();
        if (anim)
        {
            anim.SetBool("ZG", true);
        }
    }
}
