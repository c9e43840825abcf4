/*
 * Runs a birthday entry popup with year, month and day fields. Awake sets the fields to integer
 * input, and Update enables the OK button only while all three are filled. CheckBirthday parses
 * and validates the date; on any failure it shows the warning label and clears the fields. m_year,
 * m_month and m_day hold the values that isFutureDate reads, so they must be set first. Static
 * helpers check dates, compute ages and map the saved birthday to an age band using the owner
 * profile's clock.
 */
using System;
using UnityEngine;

public class AgeInputController : SystemBase<AgeInputController>
{

    #region 列挙型
    public enum types
    {
        IN, OUT, VIEW, STOP
    };

    public enum states
    {
        state_in,
        state_loop,
        state_out,
        state_disable
    }

    #endregion

    #region フィールド
    /// <summary>
    /// Empty defaults leave the fields blank at start, which keeps OK disabled until all three are
    /// typed in.
    /// </summary>
    private readonly string DEFAULT_YEAR = string.Empty;
    private readonly string DEFAULT_MONTH = string.Empty;
    private readonly string DEFAULT_DAY = string.Empty;

    [SerializeField]
    public types AwakeType;
    public Animator anim;
    public bool isMoveCallbackCoroutine;
    public string AnimatorLayer = "Base Layer";
    public string AnimatorState = "Window@{0}";
    public bool isAutoPlay = true;

    private UIPanel mPanel;
    private UIButton mBtnOk;
    private UIInput mYearInput;
    private UIInput mMonthInput;
    private UIInput mDayInput;
    private GameObject mErrorMessage;

    /// <summary>
    /// CheckBirthday writes these in the order year, month, day; a failure partway leaves the later
    /// ones holding their earlier values.
    /// </summary>
    protected int m_year = 0;
    protected int m_month = 0;
    protected int m_day = 0;
    #endregion

    #region メソッド

    public void ClearBirthDay()
    {
        // Only the values are cleared; the warning label's visibility is not touched here.
        mYearInput.value = string.Empty;
        mMonthInput.value = string.Empty;
        mDayInput.value = string.Empty;
    }

    private void InputError()
    {
        // Wiping all three fields also makes Update disable OK again until the user re-enters
        // them.
        mErrorMessage.SetActive(true);
        ClearBirthDay();
    }

    /// <summary>
    /// 年齢を算出する。
    /// </summary>
    /// <param name="birthDate">誕生日</param>
    /// <returns>年齢</returns>
    private int GetAge(DateTime birthDate)
    {
        // 年齢の算出
        // 算出対象となる年から算出日の年を引く
        int age = (ParameterUserProfile.OwnerProfile.NowDateTime.Year - birthDate.Year);

        // 誕生日を迎えていない場合には、1歳引く
        if (ParameterUserProfile.OwnerProfile.NowDateTime.AddYears(-age) < birthDate)
        {
            // The birthday has not come yet this year. For example, with a year gap of 24, a birth
            // month of 6 and a current month of 3, moving now back 24 years lands before the
            // birthday, so age becomes 23.
            age--;
        }

        // 年齢を返す
        return age;
    }

    /// <summary>
    /// 年齢を算出する。
    /// </summary>
    /// <returns>年齢</returns>
    public static PaymentControll.SelectAge GetAge()
    {
        SaveGame save_instance = LocationDefault<BackGroundFrame>.getSaveInstance();
        Savedata_OtherSettings other = save_instance.Read<Savedata_OtherSettings>();
        PaymentControll.SelectAge selAge = PaymentControll.SelectAge.none;

        // 年齢の算出
        // 算出対象となる年から算出日の年を引く
        int age = (ParameterUserProfile.OwnerProfile.NowDateTime.Year - other.birthday.Year);

        // 誕生日を迎えていない場合には、1歳引く
        if (ParameterUserProfile.OwnerProfile.NowDateTime.AddYears(-age) < other.birthday)
        {
            age--;
        }

        // Bands: below 16 is under16, 16 to 19 is over16, and 20 and above is over20; a computed
        // age of 19 gives over16. The inputs are the saved birthday and the owner profile's time,
        // not the device clock.
        if (age < 16)
        {
            Debug.Log("under16");
            selAge = PaymentControll.SelectAge.under16;
        }
        else if (age >= 16 && age < 20)
        {
            Debug.Log("over16");
            selAge = PaymentControll.SelectAge.over16;
        }
        else
        {
            Debug.Log("over20");
            selAge = PaymentControll.SelectAge.over20;
        }
        return selAge;
    }

    /// <summary>
    /// 誕生日を取得する
    /// </summary>
    public bool CheckBirthday(out DateTime birthDate)
    {
        // This assignment gives the out parameter a value on every early return; on those paths
        // the caller receives the current time.
        birthDate = DateTime.Now;

        // Fields are checked and parsed one at a time, stopping at the first one that is empty or
        // not an Int32.
        if (!isNumeric(mYearInput.value))
        {
            InputError();
            return false;
        }
        m_year = int.Parse(mYearInput.value);

        if (!isNumeric(mMonthInput.value))
        {
            InputError();
            return false;
        }
        m_month = int.Parse(mMonthInput.value);

        if (!isNumeric(mDayInput.value))
        {
            InputError();
            return false;
        }
        m_day = int.Parse(mDayInput.value);


        // 日付チェック
        if (!IsDate(m_year, m_month, m_day))
        {
            Debug.Log(string.Format("不正な日付です。 {0}年{1}月{2}日", m_year, m_month, m_day));
            InputError();
            return false;
        }

        // IsDate has already bounded year, month and day, so this constructor receives an existing
        // calendar date.
        DateTime birtydate = new DateTime(m_year, m_month, m_day);

        Debug.Log(string.Format("{0}年{1}月{2}日", m_year, m_month, m_day));

        // birthDate is assigned before the future check, so on that failure the caller gets the
        // parsed date rather than the current time.
        birthDate = birtydate;

        // 今よりも先の日付かどうか
        if (isFutureDate())
        {
            Debug.Log(string.Format("今よりも先の日付です。 {0}年{1}月{2}日", m_year, m_month, m_day));
            InputError();
            return false;
        }

        DateTime today = DateTime.Now;
        // This uses the device clock, unlike static GetAge; the age only feeds the log and does
        // not change the result.
        int age = CalcAge(birtydate, today);
        Debug.Log(string.Format("{0}才です", age));

        return true;
    }

    /// <summary>
    /// OKボタンの有効・無効の設定
    /// </summary>
    /// <param name="flag"></param>
    private void SetButtonEnable(bool flag)
    {
        if (mBtnOk != null)
        {
            // Every UIButton component on the OK object is updated, not only the first one.
            UIButton[] buttons = mBtnOk.GetComponents<UIButton>();

            Array.ForEach(buttons, (obj) =>
            {
                // Each button ends with isEnabled equal to flag; the opposite value is written
                // first and then overwritten.
                obj.isEnabled = !flag;
                obj.isEnabled = flag;
            });
        }
    }
    #endregion

    #region プライベートメソッド
    private void Awake()
    {
        mPanel = gameObject.GetComponent<UIPanel>();

        // Child paths are fixed; if a child is absent, its field stays null.
        Transform target = transform.Find("popup_window/field_birthday/btn_01");
        if (target != null)
        {
            mBtnOk = target.GetComponent<UIButton>();
        }

        target = transform.Find("popup_window/field_birthday/field_year");
        if (target != null)
        {
            mYearInput = target.GetComponent<UIInput>();
            // Integer validation limits typing to integer characters; isNumeric later confirms the
            // text parses as an Int32.
            mYearInput.validation = UIInput.Validation.Integer;
            mYearInput.value = DEFAULT_YEAR;
        }

        target = transform.Find("popup_window/field_birthday/field_month");
        if (target != null)
        {
            mMonthInput = target.GetComponent<UIInput>();
            mMonthInput.validation = UIInput.Validation.Integer;
            mMonthInput.value = DEFAULT_MONTH;
        }

        target = transform.Find("popup_window/field_birthday/field_day");
        if (target != null)
        {
            mDayInput = target.GetComponent<UIInput>();
            mDayInput.validation = UIInput.Validation.Integer;
            mDayInput.value = DEFAULT_DAY;
        }

        target = transform.Find("popup_window/Label_warning");
        if (target != null)
        {
            mErrorMessage = target.gameObject;
        }

    }

    private void Update()
    {
        if (mPanel && mPanel.isActiveAndEnabled && !isMecanimEnable)
        {
            mPanel.SetDirty();
        }

        // This runs every frame, so OK follows the fields live; it relies on all three inputs
        // having been found in Awake.
        if (string.IsNullOrEmpty(mYearInput.value) || 
            string.IsNullOrEmpty(mMonthInput.value) || 
            string.IsNullOrEmpty(mDayInput.value))
        {
            SetButtonEnable(false);
        }
        else
        {
            SetButtonEnable(true);
        }
    }

    /// <summary>
    /// アニメーターの停止判定
    /// </summary>
    public bool isMecanimDisable
    {
        get { return isMecanim(states.state_disable); }
    }

    /// <summary>
    /// アニメーターのループ判定
    /// </summary>
    public bool isMecanimEnable
    {
        get { return isMecanim(states.state_loop); }
    }

    /// <summary>
    /// アニメーター判定
    /// </summary>
    public bool isMecanim(states s)
    {
        if (!anim)
        {
            anim = GetComponentInChildren<Animator>();
        }
        if (!anim)
        {
            return false;
        }
        // Same check as in the confirm window: for example, state_loop matches "Base
        // Layer.Window@loop" on layer 0.
        return (anim.GetCurrentAnimatorStateInfo(0).fullPathHash ==
                    Animator.StringToHash(
                        string.Format("{0}.{1}",
                                        AnimatorLayer,
                                        string.Format(AnimatorState, getState(s)))
                        )
                );
    }

    /// <summary>
    /// アニメーターのステートからstate_を外した文字列を返す
    /// </summary>
    private string getState(states s)
    {
        return s.ToString().Replace("state_", string.Empty);
    }

    /// <summary>
    /// リクエストされた年月日から見て未来の日付かどうか
    /// </summary>
    /// <returns>未来の日付ならばtrue</returns>
    private bool isFutureDate()
    {
        // Compares with the device date field by field: a later year, the same year with a later
        // month, or the same year and month with a later day counts as future. Today itself does
        // not.
        DateTime CurrentDay = DateTime.Now;
        int currentY = CurrentDay.Year;   //現在の日付
        int currentM = CurrentDay.Month;
        int currentD = CurrentDay.Day;

        if (m_year > currentY)
        {
            return true;
        }
        else if (m_year == currentY)
        {
            if (m_month > currentM)
            {
                return true;
            }
            else if (m_month == currentM)
            {
                if (m_day > currentD)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 文字列が数値として扱っても問題がないか返す
    /// </summary>
    /// <returns>数値解釈可能ならばtrue</returns>
    private bool isNumeric(string str)
    {

        int result = 0;

        // An empty string is rejected before parsing; numbers beyond Int32 range fail TryParse.
        if (str == string.Empty)
        {
            return false;
        }

        if (!Int32.TryParse(str, out result))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 指定した年月日が存在する日付かを調べます。
    /// </summary>
    /// <param name="iYear">年を現す数値</param>
    /// <param name="iMonth">月を現す数値</param>
    /// <param name="iDay">日を現す数値</param>
    /// <returns>存在する日付の場合はtrue、それ以外はfalse</returns>
    public static bool IsDate(int iYear, int iMonth, int iDay)
    {
        // 年、月、日を現す数値が、.NET FWで扱える範囲かを調べます。
        // 扱える範囲を超えてる場合は、ArgumentOutOfRangeExceptionがthrowされる為、
        // 例外処理を使わなくて済むように、事前に扱える範囲内か調べてます。
        if (1900 > iYear || iYear > DateTime.Now.Year)
        {
            // Accepted years run from 1900 through the device's current year.
            return false;
        }

        // The month must be 1 to 12, the months of DateTime.MinValue and MaxValue.
        if ((int)System.DateTime.MinValue.Month > iMonth ||
            iMonth > (int)System.DateTime.MaxValue.Month)
        {
            return false;
        }
        // The day limit depends on year and month: in a non-leap year, month 2 allows 28, so day
        // 29 returns false.
        int iDaysInMonth = System.DateTime.DaysInMonth(iYear, iMonth);
        if ((int)System.DateTime.MinValue.Day > iDay || iDay > iDaysInMonth)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 2つを日付を比較して年齢を計算
    /// </summary>
    public static int CalcAge(DateTime birthDate, DateTime today)
    {
        // Gives the same result as the private GetAge but compares month and day instead of
        // shifting years. Born in month 6 on day 15, with today month 6 day 10, the age is the
        // year gap minus one.
        int age = today.Year - birthDate.Year;

        // 誕生日が来ていなかったら-歳
        bool isbirth = false;
        if (today.Month < birthDate.Month)
        {
            isbirth = true;
        }
        else if (today.Month == birthDate.Month
                && today.Day < birthDate.Day)
        {
            isbirth = true;
        }

        if (isbirth)
        {
            age--;
        }
        return age;
    }

    private void OnDisable()
    {
        // Hiding the warning when disabled means a reopened popup starts without it.
        if (mErrorMessage != null)
        {
            mErrorMessage.SetActive(false);
        }
    }
    #endregion

}
