/*
 * Keeps a list of lobby background images, each tagged basic, pvp or raid, and shows one type at a
 * time. Attach registers an image from a telegram whose comma-separated parameter gives the type,
 * an optional scroll flag and an optional scroll speed, then switches to that type through
 * ChangeBg. ChangeBg shows the matching images, records the last one as current, and fades out or
 * hides the rest. scrollBackGround moves the current sprite down in timed steps, and linked
 * objects are repositioned after each step so they follow the sprite.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class LobbyBackGroundController : SystemBase<LobbyBackGroundController>
{
    public enum Bgtype
    {
        basic,
        pvp,
        raid
    }

    /// <summary>
    /// Last type passed to ChangeBg; it is recorded even when no image of that type is registered.
    /// </summary>
    public Bgtype eventBgType;

    /// <summary>
    /// Image most recently shown by ChangeBg; scrollBackGround, StopScrollBackGround and
    /// AddLinkageObject act on it.
    /// </summary>
    [SerializeField]
    Backgroundimage mCrrentBgImage;

    [SerializeField]
    Transform UIBackGround;

    /// <summary>
    /// Set from the third telegram field in Attach; scrollBackGround divides it by 0.1 to get the
    /// step count, so 100 gives 1000 steps.
    /// </summary>
    public float scrollSpeed = 100;

    [SerializeField]
    List<Backgroundimage> images = new List<Backgroundimage>();

    [Serializable]
    class Backgroundimage
    {
        [SerializeField]
        GameObject _gameObject;

        public Bgtype type;
        public Attach_UIPanel_Fader fader;
        public Timer timer;
        public Timer scrollTimer;
        public bool isScroll;
        public UISprite sprite;
        public UIPanel panel;
        public Camera camera;

        /// <summary>
        /// Assigning the object also caches its child sprite, its own UIPanel and a camera under
        /// that panel's root, so the object needs a UIPanel before it is assigned.
        /// </summary>
        public GameObject gameObject
        {
            get
            {
                return _gameObject;
            }
            set
            {
                _gameObject = value;
                sprite = this._gameObject.transform.GetComponentInChildren<UISprite>();
                panel = this._gameObject.transform.GetComponent<UIPanel>();
                camera = panel.root.GetComponentInChildren<Camera>();
            }
        }

        [SerializeField]
        public List<BGLinkageObject> _linkageList;

        /// <summary>
        /// Moves each linked target to follow the sprite, either through a screen-space offset when
        /// the link has a camera or straight onto the sprite's world position.
        /// </summary>
        public void UpdateLinkage()
        {
            if (_linkageList == null)
            {
                return;
            }
            var spritePosDestination = camera.WorldToScreenPoint(sprite.gameObject.transform.position);
            foreach (var _linkage in _linkageList)
            {
                Vector3 destinationPos;
                if (_linkage._targetCamera)
                {
                    // Each screen axis is scaled by 1 - offset/2; for example, screen x 800 with
                    // offset.x 0.5 gives 800 - 400 * 0.5 = 600, and offset.z is used as the
                    // projection depth.
                    var x = spritePosDestination.x - (spritePosDestination.x / 2) * _linkage._offset.x;
                    var y = spritePosDestination.y - (spritePosDestination.y / 2) * _linkage._offset.y;
                    destinationPos = _linkage._targetCamera.ScreenToWorldPoint(new Vector3(x, y, _linkage._offset.z));
                }
                else
                {
                    destinationPos = sprite.gameObject.transform.position;
                }
                _linkage._target.transform.position = destinationPos;
            }
        }
    }

    [Serializable]
    class BGLinkageObject
    {
        public GameObject _target;
        public Camera _targetCamera;
        public Vector3 _offset;
    }

    public void Attach(VALVORIASendMessageTelegram args)
    {
        // The parameter has the form type[,scroll[,speed]]; the first field must name a Bgtype
        // member, or Enum.Parse throws.
        string[] opt = args.Parameter.Split(new char[] { ',' });
        var type = (Bgtype)Enum.Parse(typeof(Bgtype), opt[0]);
        bool scroll = false;
        if (opt.Length >= 2)
        {
            if (opt[1] != null)
            {
                // An unparsable flag leaves scroll false.
                bool.TryParse(opt[1], out scroll);
            }

            // TryParse writes 0 on failure, so the speed is reset to 100; without a third field,
            // the speed from the previous attach is kept.
            if (opt.Length >= 3 && opt[2] != null && !float.TryParse(opt[2], out scrollSpeed))
            {
                scrollSpeed = 100f;
            }
        }

        var bgImage = new Backgroundimage() { type = type, gameObject = args.gameObject, fader = args.gameObject.GetComponent<Attach_UIPanel_Fader>(), isScroll = scroll };


        bgImage.sprite.SetDimensions((int)bgImage.panel.width, (int)bgImage.panel.width);


        images.Add(bgImage);
        if (type == Bgtype.basic)
        {
            // The parent of the basic image becomes the container for images that are attached
            // outside the lobby location.
            this.UIBackGround = args.gameObject.transform.parent;
        }

        // An image from another location is pushed behind at depth -99 and initialised under the
        // basic container; this is skipped while no container is set.
        if (LoadUri.getLocation(args.gameObject) != LocationEntityBase<Lobby>.getInstance() &&
            this.UIBackGround && args.gameObject)
        {
            var uiPanel = args.gameObject.GetComponent<UIPanel>();
            if (uiPanel)
            {
                uiPanel.depth = -99;
            }
            FactoryPrefab.Initialize(args.gameObject, this.UIBackGround.gameObject, this.UIBackGround.transform);
        }

        // Every attach switches the view to the type that was just attached.
        ChangeBg(type);
    }

    public void Attach_LinkageObject(VALVORIASendMessageTelegram args)
    {
        // The parameter has the form type,x:y:z; the colons are turned into commas before the
        // Vector3 conversion.
        string[] opt = args.Parameter.Split(new char[] { ',' });
        var type = (Bgtype)Enum.Parse(typeof(Bgtype), opt[0]);
        Vector3 offset = MyRefretion.convertVector3(opt[1].Replace(":", ","));
        var target = args.gameObject;
        // The target is linked to every registered image of that type, without a camera, so
        // UpdateLinkage puts it directly on the sprite.
        foreach (var background in images)
        {
            if (background.type == type)
            {
                var _bg = new BGLinkageObject()
                {
                    _target = target,
                    _offset = offset
                };
                if (background._linkageList == null)
                {
                    background._linkageList = new List<BGLinkageObject>();
                }
                background._linkageList.Add(_bg);
            }
        }
    }

    public void ChangeBg(Bgtype t)
    {
        // If no image matches, only eventBgType changes.
        if (images.Where(c => c.type == t).Count() > 0)
        {
            images.ForEach(delegate (Backgroundimage c)
            {
                // A pending hide timer is destroyed first, so an earlier fade cannot deactivate an
                // image that is being shown again.
                if (c.timer)
                {
                    DestroyImmediate(c.timer);
                }

                if (c.type == t)
                {
                    c.gameObject.SetActive(true);
                    // If several images share the type, the last one in the list becomes current.
                    mCrrentBgImage = c;
                    // Scrolling starts only when the image wants it and has no scroll timer, so
                    // showing a scrolling image again keeps its current run.
                    if (mCrrentBgImage.scrollTimer == null && mCrrentBgImage.isScroll)
                    {
                        scrollBackGround();
                    }
                }
                else
                {
                    // Images with a fader stay active until the fader's time has passed and are
                    // then deactivated by a timer; images without one are hidden at once and lose
                    // their scroll timer.
                    if (c.fader)
                    {
                        c.timer = c.gameObject.AddComponent<Timer>();
                        c.timer.WaitForCallback(c.fader.time, () => {
                            c.gameObject.SetActive(false);
                        });
                        c.fader.Close();
                    }
                    else
                    {
                        if (c.scrollTimer)
                        {
                            DestroyImmediate(c.scrollTimer);
                        }
                        c.gameObject.SetActive(false);
                    }
                }
            }
            );
        }
        eventBgType = t;
    }

    /// <summary>
    /// Returns the fader time of the last image of type t, or 0 when that image has no fader or no
    /// image matches.
    /// </summary>
    public float getChangeBgFadeTime(Bgtype t)
    {
        float ret = 0;
        if (images.Where(c => c.type == t).Count() > 0)
        {
            images.ForEach(delegate (Backgroundimage c)
            {
                if (c.type == t)
                {
                    ret = c.fader ? c.fader.time : 0f;
                }
            }
            );
        }
        return ret;
    }

    protected override void OnDestroy()
    {
        images.Clear();
        base.OnDestroy();
    }

    public void scrollBackGround()
    {
        if (mCrrentBgImage == null)
        {
            return;
        }

        // Worked example: a panel width of 2000 and height of 1000 with speed 100 give a distance
        // of 1000 and 1000 steps of 1 unit, so the sprite starts at y 500 and would end at -500.
        var scrollDistance = mCrrentBgImage.panel.width - mCrrentBgImage.panel.height;
        int scollNum = (int)(scrollSpeed / 0.1f);
        float scrollValue = scrollDistance / scollNum;

        var vec = mCrrentBgImage.sprite.gameObject.transform.localPosition;
        vec.y = scrollDistance / 2;
        mCrrentBgImage.sprite.gameObject.transform.localPosition = vec;

        // Each tick moves the sprite down by one step and then realigns its linked objects.
        System.Action action = () =>
        {
            Vector3 backPosition = mCrrentBgImage.sprite.gameObject.transform.localPosition;
            backPosition.y = backPosition.y - scrollValue;
            mCrrentBgImage.sprite.gameObject.transform.localPosition = backPosition;
            mCrrentBgImage.UpdateLinkage();
        };

        // An existing scroll timer is replaced, so each image has at most one scroll run.
        if (mCrrentBgImage.scrollTimer)
        {
            DestroyImmediate(mCrrentBgImage.scrollTimer);
        }
        mCrrentBgImage.scrollTimer = mCrrentBgImage.gameObject.AddComponent<Timer>();
        mCrrentBgImage.scrollTimer.TimerExecute(0.1f, scollNum, action);
    }

    /// <summary>
    /// The sprite stays where the last step left it.
    /// </summary>
    public void StopScrollBackGround()
    {
        if (mCrrentBgImage.scrollTimer)
        {
            DestroyImmediate(mCrrentBgImage.scrollTimer);
        }
    }

    /// <summary>
    /// Unlike Attach_LinkageObject, this links only to the current image and can carry a camera,
    /// which switches UpdateLinkage to screen-space placement.
    /// </summary>
    public void AddLinkageObject(GameObject target, Camera targetCamera, Vector3 offset)
    {
        if (mCrrentBgImage._linkageList == null)
        {
            mCrrentBgImage._linkageList = new List<BGLinkageObject>();
        }
        var bg = new BGLinkageObject()
        {
            _target = target,
            _targetCamera = targetCamera,
            _offset = offset
        };
        mCrrentBgImage._linkageList.Add(bg);
    }
}
