/*
 * Turns the quest restriction strings for attribute, cost and rarity into numbers the first time
 * each is read, and stores the results in the private serialized fields. Each getter parses only
 * while its field still holds the -999 sentinel (or the empty array) and its source string is
 * non-empty, so later reads return the stored value without parsing again.
 */
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Class Limit conditions.
/// </summary>
[System.Serializable]
public class LimitConditions {

    /// <summary>
    /// Marker for a value that has not been parsed; when the source string is null or empty the
    /// getters return it unchanged, so callers get -999 back.
    /// </summary>
    private const int emptynumber = -999;

    [SerializeField]
    private int[] _condition_attributes = new int[0];
    [SerializeField]
    private int _condition_cost_max = -999;
    [SerializeField]
    private int _condition_cost_min = -999;
    [SerializeField]
    private int _condition_rarity_max = -999;
    [SerializeField]
    private int _condition_rarity_min = -999;

    /// <summary>
    /// クエストに関する制限条件.属性
    /// </summary> 
    public string attribute;
    /// <summary>
    /// クエストに関する制限条件.コスト例(430-9999)
    /// </summary> 
    public string cost;
    /// <summary>
    /// クエストに関する制限条件.レアリティ
    /// </summary> 
    public string rarity;


    public int[] condition_attributes {
        get {
            if (_condition_attributes.Length == 0 && !String.IsNullOrEmpty(attribute)) {
                // Splits on '*', so "1*3*5" becomes [1, 3, 5]; a part that is not an integer makes
                // int.Parse throw.
                _condition_attributes = attribute.Split('*').Select(c => int.Parse(c)).ToArray();
            }
            return _condition_attributes;
        }
    }

    public int condition_cost_max {
        get {
            if (_condition_cost_max == emptynumber && !String.IsNullOrEmpty(cost)) { 
                // The cost "430-9999" splits into "430" and "9999", so the max is 9999 and the min
                // below is 430; a string with no '-' has no element 1 and throws here.
                _condition_cost_max = int.Parse(cost.Split('-')[1]);
            }
            return _condition_cost_max;
        }
    }

    public int condition_cost_min {
        get {
            if (_condition_cost_min == emptynumber && !String.IsNullOrEmpty(cost)) {
                _condition_cost_min = int.Parse(cost.Split('-')[0]);
            }
            return _condition_cost_min;
        }
    }

    public int condition_rarity_max {
        get {
            if (_condition_rarity_max == emptynumber && !String.IsNullOrEmpty(rarity)) {
                // Rarity uses the same "min-max" form as cost, with the part after '-' taken as
                // the max.
                _condition_rarity_max = int.Parse(rarity.Split('-')[1]);
            }
            return _condition_rarity_max;
        }
    }

    public int condition_rarity_min {
        get {
            if (_condition_rarity_min == emptynumber && !String.IsNullOrEmpty(rarity)) {
                _condition_rarity_min = int.Parse(rarity.Split('-')[0]);
            }
            return _condition_rarity_min;
        }
    }
}
