/// <summary>
/// Keeps one shader object per ShaderKind for a character, stored at the enum's integer value, and
/// tracks which one is active. Initialize must run first: it stores the character, then registers
/// and enables the Default shader at index 0. RegisterShader builds a shader for a kind,
/// initializes it with that character and stores it through SetShader, which grows the array as
/// needed. ChangeShader hands control from the active shader to another through a disable callback.
/// The invincible methods tint whichever shader is active.
/// </summary>
public class ShaderController : UnityEngine.MonoBehaviour {
    #region 定数
    /// <summary>
    /// シェーダーの種類.
    /// </summary>
    public enum ShaderKind {
        /// <summary>
        /// Enum values double as array indexes, so Default maps to slot 0 and Stealth to slot 1;
        /// reordering them moves shaders between slots.
        /// </summary>
        Default,    // 通常のシェーダー.
        Stealth,    // ステルスシェーダー.
    }
    #endregion 定数

    #region Private定数
    /// <summary> 無敵時の色 </summary>
    private static readonly UnityEngine.Color _InvincibleColor = new UnityEngine.Color(0.56f, 0.56f, 0.67f, 1);
    /// <summary> 有効化したシェーダーのdefault色 </summary>
    private static readonly UnityEngine.Color _DefaultColor = new UnityEngine.Color(0, 0, 0, 1);
    #endregion Private定数

    #region メンバ変数.
    private CharacterCore _Target;
    private CharaShaderBase[] _CharaShaders;
    /// <summary>
    /// Index into _CharaShaders of the active shader; Initialize sets it to 0 and the callback
    /// built in ChangeShader updates it.
    /// </summary>
    private int _ActiveShader;
    #endregion メンバ変数.

    #region プロパティ
    /// <summary>
    /// 現在の有効かしているシェーダー.
    /// </summary>
    public CharaShaderBase ActiveShader {
        get {
            if (_CharaShaders == null) return null;
            // Returns null instead of throwing when the index is past the array end, e.g. index 1
            // while only Default is registered (length 1).
            if (_CharaShaders.Length <= 0 || _CharaShaders.Length <= _ActiveShader) return null;
            return _CharaShaders[_ActiveShader];
        }
    }
    #endregion プロパティ

    #region メソッド
    /// <summary>
    /// シェーダーをセットする.
    /// </summary>
    public void SetShader(ShaderKind kind, CharaShaderBase shader) {
        int tIndex = (int)kind;
        // The array is sized to the requested index plus one, so setting Stealth first yields a
        // length-2 array with slot 0 empty.
        if (_CharaShaders == null) _CharaShaders = new CharaShaderBase[tIndex + 1];
        else if (_CharaShaders.Length <= 0 || _CharaShaders.Length <= tIndex) {
            // Growing copies the existing entries into the new array: length 1 holding Default,
            // then setting Stealth gives length 2 with Default kept in slot 0.
            var tShaders = _CharaShaders;
            _CharaShaders = new CharaShaderBase[tIndex + 1];
            System.Array.Copy(tShaders, _CharaShaders, tShaders.Length);
        }
        _CharaShaders[tIndex] = shader;
    }

    /// <summary>
    /// シェーダーを登録する.
    /// </summary>
    public void RegisterShader(ShaderKind kind) {
        // _Target is only set by Initialize, so registering before it logs an error and does
        // nothing.
        if (_Target == null) {
            Debug.LogError("Please call Initialize Method.");
            return;
        }
        // A kind whose slot is already filled is left as is, so calling this twice creates only
        // one shader.
        if (_CharaShaders != null) {
            if (_CharaShaders.Length > (int)kind) {
                if (_CharaShaders[(int)kind] != null) {
                    return;
                }
                //二重登録防止.
            }
        }
        CharaShaderBase tShader = null;
        //シェーダー種別で生成クラスを振り分けます.
        switch (kind) {
        case ShaderKind.Default:
            tShader = new DefaultCharShader();
            break;
        case ShaderKind.Stealth:
            tShader = new StealthShader();
            break;
        default:
            return;
        }
        //シェーダー生成箇所.
        tShader.Initialize(_Target);
        SetShader(kind, tShader);
    }

    /// <summary>
    /// シェーダーを取得する.
    /// </summary>
    public T GetShader<T>(ShaderKind kind) where T : CharaShaderBase {
        if (_CharaShaders == null) return null;
        int tIndex = (int)kind;
        if (_CharaShaders.Length <= 0 || _CharaShaders.Length <= tIndex || _CharaShaders[tIndex] == null) {
            Debug.LogError("Not RegisterShader. Kind:{0}".Replacement(kind.ToString()));
            return null;
        }
        return _CharaShaders[tIndex] as T;
    }

    /// <summary>
    /// 初期化処理を行う.
    /// </summary>
    public void Initialize(CharacterCore chara) {
        _Target = chara;
        RegisterShader(ShaderKind.Default);
        _ActiveShader = 0;
        // Initialize has just registered Default, so slot 0 is filled when it is enabled here.
        ActiveShader.Enable = true;
    }

    /// <summary>
    /// 無敵時の色に変更します.
    /// </summary>
    public void EnableInvincible() {
        if (_CharaShaders == null) return;
        // The active shader's effect takes _InvincibleColor; DisableInvincible restores
        // _DefaultColor, opaque black.
        ActiveShader.SetEffectColor(_InvincibleColor);
    }

    /// <summary>
    /// defaultの色に変更します.
    /// </summary>
    public void DisableInvincible() {
        if (_CharaShaders == null)
            return;
        ActiveShader.SetEffectColor(_DefaultColor);
    }

    /// <summary>
    /// シェーダーを変更する.
    /// </summary>
    public void ChangeShader(ShaderKind kind) {
        if (_CharaShaders == null) return;
        var tIndex = (int)kind;
        // Requesting the kind that is already active does nothing, so no disable and enable cycle
        // takes place.
        if (_ActiveShader == tIndex) return;
        if (_CharaShaders.Length <= 0 || _CharaShaders.Length <= tIndex || _CharaShaders[tIndex] == null) {
            Debug.LogError("Not RegisterShader. Kind:{0}".Replacement(kind.ToString()));
            return;
        }
        // The switch is deferred: the outgoing shader gets a callback that moves _ActiveShader to
        // the new index and enables the new shader, and when that callback runs is decided by
        // CharaShaderBase.
        ActiveShader.OnDisableShader = () => {
            _ActiveShader = tIndex;
            ActiveShader.Enable = true;
        };
        // The outgoing shader is disabled only after the callback is attached, so the handover can
        // run from it.
        ActiveShader.Enable = false;
    }
    #endregion メソッド
}
