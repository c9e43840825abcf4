/*
 * Holds one tolerance entry copied from master data and reduces incoming values by its percentage.
 * It adds or removes amounts by process type: Addition accumulates up to 100, and Overwrite keeps
 * the larger value.
 */
using UnityEngine;


[System.Serializable()]
public class CharacterTolerance
{
    public string _Index;               //INDEX
    public ToleranceTarget _Target;     //耐性対象
    public int _DamageCutTargetID;      //ダメージカット対象ID
    public AddingProcess _Process;      //耐性値加算処理種別
    public float _ToleranceValue;       //耐性値
    #region プロパティ

    public string Index          { get { return _Index; } }
    public ToleranceTarget Target    { get { return _Target; } }
    public int DamageCutTargetId { get { return _DamageCutTargetID; } }
    public AddingProcess Process { get { return _Process; } }
    public float Value { get { return _ToleranceValue; } }
    #endregion

    public enum ToleranceTarget
    {
        Damage = 0,     //ダメージ
        Paralysis = 1,  //麻痺
        Poison = 2,     //毒
        Slow = 3        //スロウ
    }

    public enum AddingProcess
    {
        Addition = 0,   //加算
        Overwrite = 1   //上書き
    }

    public void Initialzie(MstTolerance tolerance, bool persistence)
    {
        if (persistence) {
            // A persistent tolerance gets index "-1" instead of the master index.
            _Index = "-1";
        } else {
            _Index = tolerance.index;
        }
        _Target = ( ToleranceTarget )tolerance.target;
        _DamageCutTargetID = tolerance.targetId;
        _Process = ( AddingProcess )tolerance.addingProcess;
        _ToleranceValue = tolerance.value;
    }

    public float AdaptationTolerance(float value)
    {
        // Reduction by percent: value 200 with tolerance 25 gives 200 − 50 = 150, and tolerance
        // 100 gives 0.
        float tolerance = value - ( value * ( _ToleranceValue / 100.0f ) );
        return tolerance;
    }

    public void AddTolerance(float value)
    {
        switch ( Process )
        {
            case AddingProcess.Addition:
            {
                _ToleranceValue += value;

                //増加量が100を超えた場合
                if ( _ToleranceValue > 100.0f ) {
                    // Clamped at 100, so 80 plus 30 gives 100.
                    _ToleranceValue = 100.0f;
                }
            }
            break;

            case AddingProcess.Overwrite:
            {
                // 現在効果量よりも低い場合は、処理を行わないように修正
                if ( _ToleranceValue < value ) {
                    // Overwrite only raises the value: a current 40 with a value of 30 keeps 40.
                    _ToleranceValue = value;
                }
            }
            break;
        }
    }

    /// <summary>
    /// Returns whether the entry is used up. Addition subtracts and reports true once the value is
    /// at or below zero, so 30 − 30 gives true; Overwrite always reports true.
    /// </summary>
    public bool RemoveTolerance( float value )
    {
        switch( Process ) 
        {
            case AddingProcess.Addition: 
            {
                _ToleranceValue -= value;

                if( _ToleranceValue <= 0 ) {
                    return true;
                }

                return false;
            }

            case AddingProcess.Overwrite: 
            {
                return true;
            }
        }

        // Process values outside the two cases also report true.
        return true;
    }
}
