/*
 * Builds the battle roster from the current quest's free deck. When a BattleSystemManager exists,
 * OnLoad turns each monster id into a CharacterSetting copied from master data, numbers the filled
 * slots and then hands off to the base loader. Get looks entries up by that deck index text.
 * CharacterSetting extends the master monster record with live battle stats. Its transaction and
 * MemberData setters reapply HP, energy, attack, defence and equipment each time they are
 * assigned. ChangeParameter swaps a set of stats in and keeps the replaced ones.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LoadJsons_CharacterSetting : ILoadJsonUserDefault<CharacterSetting>
{

    [SerializeField]
    new public List<CharacterSetting> entry_characters;

    /// <summary>
    /// Count of slots with a positive monster id; OnLoad only increments it and never sets it back
    /// to zero.
    /// </summary>
    public int enabled_count;

    #region OverrirdJsonFunction

    public int lastDebugCharacterChangeDeckIndex = 6;

    public override void OnLoad()
    {
        // Outside a battle nothing is loaded, and base.OnLoad is skipped as well.
        if (!SingletonByMonoBehaviour<BattleSystemManager>.HasInstance())
        {
            return;
        }

            // よくわからないFail-Safe場所
            int[] freeDeck = null;
            // freeDeck stays null when no Quest instance exists.
            if(LocationEntityBase<Quest>.getInstance() != null)
            {
                freeDeck = LocationEntityBase<Quest>.getInstance().questtelegram.freeDeck;
            }

        Debug.Log("freeDeck {0}", freeDeck==null?"empty": freeDeck.Length.ToString() );

        {
            // A null or empty deck leaves whatever entry_characters already holds.
            if (freeDeck != null && freeDeck.Length > 0)
            {
                entry_characters = new List<CharacterSetting>(freeDeck.Length);

                for (int i = 0; i < freeDeck.Length; i++)
                {
                    int monsterid = freeDeck.ElementAt(i);
                    CharacterSetting c = GetCharacter(monsterid.ToString());
                    // Example: freeDeck {12, 0, 34} gives deckindex "1" with unique_id 0, then "0"
                    // for the empty slot, then "3" with unique_id 2. Both numbers come from the
                    // list count, and that count includes empty slots.
                    if (monsterid > 0)
                    {
                        c.deckindex = (entry_characters.Count + 1).ToString();
                        c.unique_id = (uint)entry_characters.Count;
                        ++enabled_count;
                        Debug.Log("UniqueId:{0}", c.unique_id);
                    }
                    else
                    {
                        c.deckindex = "0";
                    }
                    c.deckorder = c.deckindex;
                    // Assigning null runs the transaction setter, which resets HP and energy to
                    // the master hit_point and energy.
                    c.transaction = null;
                    Debug.Log(" entry_characters add {0}/{1}/ {2}/ {3}", monsterid, i, entry_characters.Count, c.name);
                    entry_characters.Add(c);
                }

            }
        }


        base.OnLoad();
        return;
    }

    /// <summary>
    /// Creates a new CharacterSetting and copies the master monster for this id into it through
    /// MyRefretion.setFields, so each call returns a separate object.
    /// </summary>
    public CharacterSetting GetCharacter(string index)
    {
        MstMonster mv = MonsterManager.getMonster(index);

        CharacterSetting c = new CharacterSetting();
        MyRefretion.setFields(ref c, mv);

        return c;
    }

    public bool ContainsDeck(int index)
    {
        // Scans every entry without stopping early and is true if any deckindex equals the decimal
        // text of index, including "0" for empty slots.
        bool r = false;
        foreach (var d in entry_characters.Select(c => c.deckindex))
        {
            if (d.Equals(index.ToString()))
            {
                r = true;
            }
        }
        return r;
    }

    public override CharacterSetting Get(string index)
    {
        // int.Parse throws on text that is not an integer. The final scan compares raw strings, so
        // index must be written the way deckindex stores it, e.g. "3". With several "0" slots, the
        // first one is returned.
        if (ContainsDeck(int.Parse(index)))
        {
            CharacterSetting r = null;
            foreach (var a in entry_characters)
            {
                if (a.deckindex.Equals(index))
                {
                    r = a;
                    break;
                }
            }
            return r;
        }
        else
        {
            // An index that matches no slot logs a warning and returns null rather than throwing.
            Debug.LogWarning("Missmatch index of Deck @{0}/ {1}", index, entry_characters.Count);
            return null;
        }
    }

    public static int Length
    {
        get
        {
            // Reads the roster size through the shared loader instance, cast with as to
            // LoadJsons_DeckCharacter.
            return (ILoadJsonUserDefault<CharacterSetting>.GetInstance() as LoadJsons_DeckCharacter).entry_characters.Count;
        }
    }
    #endregion
}

/// <summary>
/// Master monster data plus the per-battle state the roster needs: current and maximum HP and
/// energy, deck position, equipment ids and a unique id.
/// </summary>
[System.Serializable]
public class CharacterSetting : MstMonster
{
    #region EditorTemporaryObject

    [SerializeField]
    public ChangeParameter changeFromParametered;

    #endregion

    #region Original Utility Inspector data


    public int debugsubpilotid = 1;

    /// <summary>
    /// Slot number as text, "1" upward for filled slots and "0" for empty ones; Get and
    /// ContainsDeck match on it.
    /// </summary>
    public string deckindex;

    public string deckorder;
    public int hp_gauge_max;
    public int hp_gauge_now;
    public int hp_max;
    public int hp_now;

    public float atk_cooltime;


    public bool isEnabled;

    #endregion


    #region Original Utility member data

    public int st_critical;

    public string attack_rate;

    public int group_num;
    public int charge_sp;

    /// <summary>
    /// 速度変化
    /// </summary>
    public double action_speed;
    public double push_power;

    public float storm_damage_up;


    public MyUtility.CryptInt mCryptHpMax { get; set; }

    public MyUtility.CryptInt mCryptHpNow { get; set; }

    public MyUtility.CryptInt mCryptCritical { get; set; }

    #endregion

    public float search_radius;


    public string camera_attack;

    public int dropcoin;

    public string model;
    public int st_offence_effect;
    public int st_defence_effect;

    public bool is_boss;

    public bool is_rand;

    public string step_the_trigger_id;

    public string step_in_loop_man;

    public float calc_damage_value;

    public string player_homing_type;

    public string weapon_atk_type;

    public int attack_count;


    public string model_effect_index;

    public string enemylevelrateKey;


    #region Value

    /// <summary>
    /// Gets the action speed.
    /// </summary>
    /// <value>The get action speed.</value>
    public float getActionSpeed
    {
        get
        {
            // An action_speed of 0 counts as unset and reads as 10. Any other value is narrowed
            // from double to float.
            return action_speed == 0 ? 10 : (float)action_speed;
        }
    }

    /// <summary>
    /// Gets or sets the m crypt energy now.
    /// </summary>
    /// <value>The m crypt energy now.</value>
    public MyUtility.CryptInt mCryptEnergyNow { get; set; }
    /// <summary>
    /// Gets or sets the m crypt energy max.
    /// </summary>
    /// <value>The m crypt energy max.</value>
    public MyUtility.CryptInt mCryptEnergyMax { get; set; }

    #endregion

    public string skill_style
    {
        // Read-only alias of skill_id.
        get { return skill_id; }
    }

    #region Utility

    #endregion

    #region Sonzai

    [SerializeField]
    private TrnMonster _transaction;
    /// <summary>
    /// Gets or sets the transaction.
    /// </summary>
    /// <value>The transaction.</value>
    public TrnMonster transaction
    {
        get
        {
            return _transaction;
        }
        set
        {
            // The value is stored before it is applied, so the getter returns what was last
            // assigned. Null falls back to master values; a TrnMonster overwrites name, stats and
            // the three part slots.
            _transaction = value;
            if (value == null)
            {
                setTrnMonster();
            }
            else
            {
                setTrnMonster(value);
            }
        }
    }

    [SerializeField]
    private BattleMemberData _MemberData;

    public BattleMemberData MemberData
    {
        get
        {
            return _MemberData;
        }
        set
        {
            // Same pattern as transaction: null resets HP and energy from master data, and a
            // member record applies its stats and parts.
            _MemberData = value;
            if (_MemberData == null)
            {
                setTrnMonster();
            }
            else
            {
                SetBattleMemberData(_MemberData);
            }
        }
    }

    /// <summary>
    /// Sets current and maximum HP and energy to the master hit_point and energy; attack, defence
    /// and equipIds keep their values.
    /// </summary>
    private void setTrnMonster()
    {
        hp_max = hit_point;
        hp_now = hit_point;
        en_max = energy;
        en_now = energy;
    }

    private void setTrnMonster(TrnMonster p)
    {
        name = p.name;
        hp_max = p.HitPoint;
        hp_now = p.HitPoint;
        attack = p.Attack;
        defence = p.Defence;
        close_attack_range = p.close_attack_range;
        en_max = p.Energy;
        en_now = p.Energy;
        // Always replaces equipIds with a new three-element array of sub part ids, in slot order 1
        // to 3.
        equipIds = new string[]
        {
            p.subPartsId_1.ToString(),
            p.subPartsId_2.ToString(),
            p.subPartsId_3.ToString()
        };
    }

    private void SetBattleMemberData(BattleMemberData data)
    {

        // Current values are set equal to the new maxima, so the member starts at full HP and
        // energy.
        hp_now = hp_max = data.hitPoint;
        en_now = en_max = data.energy;

        attack = data.attack;
        defence = data.defence;
        // equipIds gets three slots only when it is null. parts must not hold more entries than
        // equipIds has slots, and a null part keeps that slot's earlier id.
        if (equipIds == null)
        {
            equipIds = new string[3];
        }
        for (int i = 0; i < data.parts.Count; i++)
        {
            if (data.parts[i] != null)
            {
                equipIds[i] = data.parts[i].equipId.ToString();
            }
        }
    }

    #endregion

    public uint unique_id;


    public string[] equipIds;

    public int en_now;
    public int en_max;

    /// <summary>
    /// A set of stat values to swap into a CharacterSetting.
    /// </summary>
    [System.Serializable]
    public class ChangeParameter
    {
        public int hp_max;

        public int attack;
        public int defence;

        public double action_speed;
        public double push_power;

        public int dropcoin;

        /// <summary>
        /// Saves the target's current values into a new ChangeParameter on changeFromParametered,
        /// writes this instance's values over them, and refills hp_now to the new hp_max. Example:
        /// hp_max 100 with this.hp_max 150 saves 100 and leaves hp_max and hp_now at 150. It
        /// returns this, not the saved copy. Passing the saved copy to Execute puts the old values
        /// back.
        /// </summary>
        public ChangeParameter Execute(CharacterSetting from)
        {
            CharacterSetting toTarget = from;
            ChangeParameter r = new ChangeParameter();

            r.hp_max = from.hp_max;
            r.attack = from.attack;
            r.defence = from.defence;
            r.action_speed = from.action_speed;
            r.push_power = from.push_power;
            r.dropcoin = from.dropcoin;
			
			toTarget.changeFromParametered = r;

            from.hp_max = this.hp_max;

            from.attack = this.attack;
            from.defence = this.defence;
            from.action_speed = this.action_speed;
            from.push_power = this.push_power;
            from.hp_now = this.hp_max;
            from.dropcoin = this.dropcoin;

            return this;
        }
    }
    public void init()
    {
        // Replaces the encrypted stat wrappers, inherited ones included, with new CryptInt objects
        // holding 0.
        mCryptHpMax = new MyUtility.CryptInt(0);
        mCryptHpNow = new MyUtility.CryptInt(0);

        mCryptAttack = new MyUtility.CryptInt(0);
        mCryptDefence = new MyUtility.CryptInt(0);
        mCryptCritical = new MyUtility.CryptInt(0);
        mCryptStrongAttackDamgeRate = new MyUtility.CryptInt(0);
        mCryptWeakAttackDamgeRate = new MyUtility.CryptInt(0);
        mCryptStrongReceiveDamgeRate = new MyUtility.CryptInt(0);
        mCryptWeakReceiveDamgeRate = new MyUtility.CryptInt(0);

        mCryptEnergyMax = new MyUtility.CryptInt(0);
        mCryptEnergyNow = new MyUtility.CryptInt(0);
    }
    /// <summary>
    /// Adds a weapon's bonuses onto the current stats, so calling it twice adds them twice. Attack
    /// grows only for USER_ATK_RATE weapons, and SearchForce is truncated to int. Tolerances are
    /// added through ReflectionTolerance.
    /// </summary>
    public void ReflectionWeaponStatus(WeaponStatus _status)
    {
        if (_status.AttackType == ChrDefine.AttackType.USER_ATK_RATE)
        {
            attack += _status.Attack;
        }
        hp_max += _status.HitPoint;
        en_max += _status.Energy;
        defence += _status.Defence;
        en_recovery_rate += _status.EnergyRecovery;
        move_speed += _status.MovingForce;
        search_range += (int)_status.SearchForce;
        ReflectionTolerance(_status);
    }
}
