/*
 * Keeps a static reference to the field controller, indexes the field objects under it and
 * switches which one is shown. Awake gives every descendant the root's tag and layer and wraps
 * each as a Field typed by its name prefix; Start then finds the unit, bullet, build and turret
 * containers in the scene by name. ChangeField and _ChangeField hide every field and show the one
 * whose name matches.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;

public class BattleFieldController : MonoBehaviour
{
	public static BattleFieldController instance;

	public UriElement element;
	public Transform SoldierBox, BulletBox, BuildBox, TurretBox;
	[System.Serializable]
	public class Field{
		public enum FieldType{
			transition,
			floor,
			waypoint
		}
		public string index;
		public FieldType type;
		public GameObject gameObject;
		public Transform transform;
		public Field(Transform t){
			index = t.name;
			transform = t;
			gameObject = t.gameObject;
			if(t.name.StartsWith(FieldType.floor.ToString()))
				type = FieldType.floor;
			else if(t.name.StartsWith(FieldType.transition.ToString()))
				type = FieldType.transition;
			else
				type = FieldType.waypoint;
		}
	}

	public List<Field> fields = new List<Field>();
	public string tmpfieldname = ":tmporaryField";

	void Awake(){
		instance = this;
		//scan child
		foreach(var child in GetComponentsInChildren<Transform>(true)){
			//overwrite tag and layer
			child.tag = gameObject.tag;
            child.gameObject.layer = gameObject.layer;
			//existed field transform 
			if(child.name != gameObject.name
               && child.name != Field.FieldType.floor.ToString()
			   && child.name != Field.FieldType.transition.ToString()
			   && child.name != Field.FieldType.waypoint.ToString()) 

			{
				fields.Add(new Field(child));
			}
		}
	}

	void Start(){

		// Adds an element holder when none is attached, then takes its element.
		var element = this.GetComponent<UriElementHolder>();
		if (element == null) element = this.gameObject.AddComponent<UriElementHolder>();
		this.element = element.element;

        // コントローラーSETUP
        GameObject go = null;
        // ユニットボックス
		go = GameObject.Find("UnitBox") as GameObject;
        if(go == null) 
        {
            Debug.Log("SoliderBox not found...");
        }
        else
        {
            this.SoldierBox = go.transform;
        }

        // バレットボックス
		go = GameObject.Find("BulletBox") as GameObject;
        if(go == null) 
        {
            Debug.Log("BulletBox not found...");
        }
        else
        {
            this.BulletBox = go.transform;
        }

        // ビルディングボックス
		go = GameObject.Find("BuildBox") as GameObject;
        if(go == null) 
        {
            Debug.Log("BuildBox not found...");
        }
        else
        {
            this.BuildBox = go.transform;
        }
        
        // タレットボックス
        go = GameObject.Find("TurretBox") as GameObject;
        if(go == null) 
        {
            Debug.Log("TurretBox not found...");
        }
        else
        {
            this.TurretBox = go.transform;
        }
	}

    void OnDestroy()
    {
        // Clears the static reference so it does not keep pointing at a destroyed controller.
        instance = null;
    }

	//default true
	public Field ChangeField(string index, bool setActive = true)
	{
		Debug.Log("............change field to ... {0}", index);

		// All is used only to run the lambda on each field; the lambda returns true so no field is
		// skipped.
		fields.All((c)=>{c.gameObject.SetActive(false);return true;});

		// When no field has the name, the first field is returned still inactive, since every
		// field was just hidden.
		if(fields.Where(c=>c.index == index).Count()==0){
			Debug.LogError("SELECT MAP INDEX IS NULL  @ {0}", index);
			return fields[0];
		}
		var sel = fields.Where(c=>c.index == index).First();
		// With setActive false the match is returned hidden like all the others.
		if (setActive) {
			sel.gameObject.SetActive (true);
		}
		return sel;
	}

	public Field _ChangeField(string index, bool setActive = true)
	{
		Debug.Log("............change field to ... {0}", index);

		fields.All((c)=>{c.gameObject.SetActive(false);return true;});

		if(fields.Where(c=>c.index == index).Count()==0){
			Debug.LogError("SELECT MAP INDEX IS NULL  @ {0}", index);
			return fields[0];
		}
		var sel = fields.Where(c=>c.index == index).First();
		if (setActive) {
			sel.gameObject.SetActive (true);
			// Unlike ChangeField, also activates each direct child of the chosen field, but not
			// deeper descendants.
			for (int i = 0; i < sel.transform.childCount; i++) {
				sel.transform.GetChild (i).gameObject.SetActive (true);
			}
		}
		return sel;
	}

	GameObject createTmporaryField()
	{
		// Reuses an object with the temporary name if one exists, and parents it under Fieldbox
		// or, failing that, under the quest entity.
		var field = GameObject.Find(tmpfieldname) ?? new GameObject(tmpfieldname);
		//sample 0  root parent:$Field 
		field.transform.parent = (GameObject.Find("Fieldbox") ?? LocationEntityBase<Quest>.getInstance().gameObject).transform;
		return field.gameObject;
	}
}
