/*
 * Routes hit-point and energy gauge values to on-screen sliders. AddObject creates one ViewSlider
 * per GaugeType the first time that type is registered. It then attaches the UISlider found on
 * each GameObject passed in, so several sliders can share one gauge. ChangeParam finds the view by
 * type; the slider view clamps the value and writes it to each of its sliders.
 */
using UnityEngine;
using System.Collections.Generic;

//ゲージを管理するクラス
public class GaugeManager : SingletonByMonoBehaviour<GaugeManager>
{
    public enum GaugeType
    {
        HitPoint,
        Energy,
    }

    public abstract class ViewObject
    {
        protected GaugeType mType;
        protected System.Action<GaugeType> mCallback = null;

        public abstract void ChangeParam(float value, bool onCallback = false);
        public abstract void ChangeParam(string str, bool onCallback = false);
        public abstract void AddObject(GameObject obj);

        public void AddCallback(System.Action<GaugeType> callback)
        {
            // Replaces any earlier callback, so a view holds at most one.
            mCallback = callback;
        }

        public void SetType(GaugeType type)
        {
            mType = type;
        }
    }

    public class ViewSlider : ViewObject
    {
        private List<UISlider> mSlider = new List<UISlider>();

        public override void ChangeParam(string str, bool onCallback = false)
        {
        }

        public override void ChangeParam(float value, bool onCallback = false)
        {
            // Clamps into 0..1 before any slider sees it; for example 1.3 becomes 1 and -0.2
            // becomes 0.
            value = (value > 1f) ? 1f : ((value < 0f) ? 0f : value);
            foreach (UISlider slider in mSlider)
            {
                slider.value = value;
            }

            // The callback runs only when one is set and the caller passes onCallback true; the
            // manager's ChangeParam calls with the default false.
            if (mCallback != null)
            {
                if (onCallback)
                    mCallback(mType);
            }
        }

        public override void AddObject(GameObject obj)
        {
            // Looks on the object itself first, then in its children; if neither has a UISlider,
            // it logs an error and registers nothing.
            UISlider slider = obj.GetComponent<UISlider>();
            if (slider == null)
            {
                slider = obj.GetComponentInChildren<UISlider>();

                if (slider == null)
                {
                    Debug.LogError("Not Find UISlider");
                    return;
                }
            }

            // A newly registered slider starts full, before any value is pushed.
            slider.value = 1f;

            mSlider.Add(slider);
        }
    }

    private Dictionary<GaugeType, ViewObject> mViewObjList = new Dictionary<GaugeType, ViewObject>();

    public void ChangeParam(GaugeType type, float value)
    {
        // A type never registered through AddObject is ignored without error.
        if (!mViewObjList.ContainsKey(type)) return;
        mViewObjList[type].ChangeParam(value);
    }

    public void ChangeParam(GaugeType type, string str)
    {
        if (!mViewObjList.ContainsKey(type)) return;
        mViewObjList[type].ChangeParam(str);
    }

    public void AddObject(GaugeType type, GameObject obj)
    {
        // The view is created only on the first registration of a type; later calls reuse it and
        // just add another slider to it.
        if (!mViewObjList.ContainsKey(type))
        {
            ViewObject view = null;

            switch (type)
            {
                case GaugeType.HitPoint:
                    view = new ViewSlider();
                    view.SetType(type);
                    break;

                case GaugeType.Energy:
                    view = new ViewSlider();
                    view.SetType(type);
                    break;
            }

            mViewObjList.Add(type, view);
        }

        mViewObjList[type].AddObject(obj);
    }
}
