/*
 * Turns a trigger collider into a hit detector for a RangeSpecialWeapon: enemy characters that
 * enter it, and do not have flag 2097152u, are passed to _Parent.OnTriggerCharacter.
 */
using UnityEngine;

public class RangeSpecialSubAttack : MonoBehaviour
{
	public RangeSpecialWeapon _Parent;

	private bool CheckCharacterObject(GameObject go)
	{
		if (!(go.tag == Define._tag_players) && !(go.tag == Define._tag_enemys) && !(go.tag == Define._tag_soldiers) && !(go.tag == Define._tag_base))
		{
			return false;
		}
		return true;
	}

	private void Awake()
	{
		// Unity needs a Rigidbody on one of the two colliders for trigger events; making it
		// kinematic with no gravity keeps the physics engine from moving this object.
		Rigidbody rigidbody = base.gameObject.AddComponent<Rigidbody>();
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;
		base.gameObject.layer = Define._layer_Layer3D;
	}

	private void OnTriggerEnter(Collider other)
	{
		GameObject gameObject = other.gameObject;
		if (!(gameObject == null) && CheckCharacterObject(gameObject))
		{
			CharacterCore component = gameObject.GetComponent<CharacterCore>();
			// Characters on the owner's own team are ignored.
			if (!component.CheckChrFlag(2097152u) && _Parent.Owner.OwnTeam != component.OwnTeam)
			{
				_Parent.OnTriggerCharacter(component);
			}
		}
	}
}
