/*
 * Switches the character back to the default metallic specular shader found at Initialize and
 * fires the enabled callback at once, while disabling only fires the disabled callback.
 */
using UnityEngine;

public class DefaultCharShader : CharaShaderBase
{
	private Shader _DefaultShader;

	protected override void EnableShader()
	{
		SetShader(_DefaultShader);

		OnEnabledShader();
	}

	protected override void DisableShader()
	{
		OnDisableShader();
	}

	public override void Initialize(CharacterCore chara)
	{
		base.Initialize(chara);

		_DefaultShader = Shader.Find("Mobile/solmelix/Character/Metallic Specular");
	}
}
