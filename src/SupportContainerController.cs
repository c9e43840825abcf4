/*
 * Shows a stock of support containers that refills one slot at a time on a millisecond countdown,
 * up to a limit. The button label shows the remaining time or an open prompt, and a click spends
 * the newest stocked slot. Awake sets test timings, then finds slots named container1, container2
 * and so on.
 */
using UnityEngine;
using System.Collections.Generic;

public class SupportContainerController : MonoBehaviour
{
    [SerializeField]
    private UILabel _LabelText;

    [SerializeField]
    private int _StockNum;

    [SerializeField]
    private int _StockLimit;

    [SerializeField]
    private float _StockTime;

    [SerializeField]
    private float _ContainerStockTime;

    [SerializeField]
    private List<GameObject> _ContainerList;

    private void CheckUI()
    {
        _LabelText = gameObject.GetComponentInChildrenSafe<UILabel>();

        UIButton _Button = gameObject.GetComponentInChildren<UIButton>();

        if(_Button == null)
        {
            Debug.LogError("Not Find SupportContainer Button");
        }

        LPDNGUI.AddEventTrigger(_Button.gameObject, this, "Event_Select_Open", "onClick");

        int _Count = 1;

        while(true)
        {
            GameObject obj = gameObject.FindGameObject("container" +  _Count);

            if(obj == null)
            {
                break;
            }

            ++_Count;

            // _Count already holds the next number here, so slots up to _StockLimit are kept and
            // the rest hidden; with a limit of 2, container1 and container2 are kept and
            // container3 onwards are deactivated.
            if(_Count > _StockLimit + 1)
            {
                obj.SetActive(false);
            }
            else
            {
                _ContainerList.Add(obj);
            }
        }
    }

    private void Event_Select_Open()
    {
        if(_StockNum <= 0)
        {
            return;
        }

        OpenContainer();
    }

    private void Awake()
    {
        _ContainerList = new List<GameObject>();

        // Must come before CheckUI, which reads _StockLimit; it replaces the serialized values
        // with a limit of 2 and 10000 ms.
        DevelopmentTest();
        CheckUI();

        // Every kept slot starts with the same sprite that OpenContainer later restores.
        for(int i = 0; i < _StockLimit; ++i)
        {
            _ContainerList[i].GetComponent<UISprite>().spriteName = "menu_icon_other_help";
        }
    }

    private void Update()
    {
        // Once the stock is full the method returns early, so both the countdown and the label
        // stop updating.
        if(_StockNum >= _StockLimit)
        {
            return;
        }

        // The timer counts down in milliseconds, e.g. a 16 ms frame takes 16 off a 10000 ms wait.
        _StockTime -= Time.deltaTime * 1000.0f;

        if(_StockTime <= 0)
        {
            _StockTime = _ContainerStockTime;
            StockContainer();
        }

        UpdateUI();
    }

    private void OpenContainer()
    {
        int _TargetNum = _StockNum - 1;

        _ContainerList[_TargetNum].GetComponent<UISprite>().spriteName = "menu_icon_other_help";
        --_StockNum;
    }

    private void StockContainer()
    {
        // The slot at index _StockNum is the next empty one, so stocking fills slots from the left
        // and opening empties them from the right.
        _ContainerList[_StockNum].GetComponent<UISprite>().spriteName = "menu_icon_other_agreement";
        ++_StockNum;
    }

    private void UpdateUI()
    {
        if(_StockNum <= 0)
        {
            _LabelText.text = StockTimeToString;
        }
        else
        {
            _LabelText.text = "開く";
        }
    }

    public string StockTimeToString
    {
        get
        {
            // E.g. 3,725,000 ms gives 1 hour and 2 minutes, shown as 残1時間2分; below one minute only
            // seconds are shown, 45,500 ms giving 残り45秒.
            int _Hour = (int)(_StockTime / (60 * 60 * 1000));
            int _Minute = (int)((_StockTime - _Hour * 60 * 60 * 1000) / (60 * 1000));

            string _OutputText;

            if(_Hour >= 1 || _Minute >= 1)
            {
                string _HourText;
                string _MinuteText;

                _HourText = _Hour >= 1 ? string.Format("{0}時間", _Hour) : string.Empty;
                _MinuteText = _Minute >= 1 ? string.Format("{0}分", _Minute) : string.Empty;
                _OutputText = string.Format("残{0}{1}", _HourText, _MinuteText);
            }
            else
            {
                int _Second = (int)(_StockTime / 1000);
                _OutputText = string.Format("残り{0}秒", _Second);
            }

            return _OutputText;
        }
    }

    private void DevelopmentTest()
    {
        _StockLimit = 2;
        _ContainerStockTime = 10000;
        _StockTime = _ContainerStockTime;
    }
}
