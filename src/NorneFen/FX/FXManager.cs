/*
 * Spawns effect copies from the template Togglers listed in fxList. Awake makes this manager the
 * controller of each template, hides the template with its children inactive, and maps it to its
 * FXData. When a template is toggled on, Toggle instantiates a copy, places it at the instigator's
 * grid cell or transform according to the entry's FXPosition, gives it a self-managed lifecycle
 * and shows it. The template itself stays hidden. fxCamera is looked up by the "FXCamera" tag in
 * Awake and again after a level load if the reference is gone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using NorneFen;
using NorneFen.Util;

namespace NorneFen.FX
{
    public class FXManager : DataContainer, IToggleController
    {
        /// <summary>
        /// Per-effect setup: the template toggler, the parent for spawned copies, the placement
        /// mode, and for FXCamera mode the camera whose screen space the instigator is measured in.
        /// </summary>
        [Serializable]
        public class FXData
        {
            public Toggler toggler;
            public Transform parent;
            public FXPosition position = FXManager.FXPosition.Position;
            public Camera parentCamera;
        }

        /// <summary>
        /// Attach and Position parent copies under parent, and Attach also gives them the parent's
        /// layer. FXCamera moves copies under fxCamera. Toggle has no branch for Max.
        /// </summary>
        public enum FXPosition
        {
            Position,
            Attach,
            FXCamera,
            Max,
        }

        public Camera fxCamera;
        public FXData[] fxList = new FXData[0];

        /// <summary>
        /// Maps each template toggler to its entry; filled in Awake, where Dictionary.Add throws if
        /// a toggler is listed twice.
        /// </summary>
        protected Dictionary<Toggler, FXData> mTogglerDict = new Dictionary<Toggler, FXData>();

        public static void SetUIParticleSystem(GameObject gameObject, UIPanel panel, int offset)
        {
            Generic.SetUIMaterial(gameObject, panel, offset);
        }

        protected virtual void Awake()
        {
            if (!fxCamera)
            {
                GameObject fxCameraObject = GameObject.FindGameObjectWithTag("FXCamera");
                if (fxCameraObject)
                {
                    fxCamera = fxCameraObject.GetComponent<Camera>();
                }
            }

            mTogglerDict.Clear();

            foreach( FXData data in fxList )
            {
                if (data.toggler == null)
                    continue;

				data.toggler.controller = this;
				data.toggler.defaultShow = false;
				data.toggler.toggleSelf = true;
				
				// Children start inactive on the template, and each spawned copy reactivates its
				// own direct children after being shown.
				foreach( Transform child in data.toggler.transform )
				{
					child.gameObject.SetActive( false );
				}

                mTogglerDict.Add(data.toggler, data);
            }
		}

        /// <summary>
        /// Loading a scene can destroy the FX camera, which makes the reference test false, so the
        /// tag lookup is repeated.
        /// </summary>
        private void OnLevelWasLoaded(int levelIndex)
        {
            if (!fxCamera)
            {
                GameObject fxCameraObject = GameObject.FindGameObjectWithTag("FXCamera");
                if (fxCameraObject)
                {
                    fxCamera = fxCameraObject.GetComponent<Camera>();
                }
            }
        }

        /// <summary>
        /// Controller callback for template togglers. Returns false when the toggler is not
        /// registered or no copy could be made, and true otherwise. Turning off does nothing and
        /// returns true.
        /// </summary>
        public bool Toggle(bool on, Toggler toggler)
        {
            if (on)
            {
                FXData data = null;

                if (!mTogglerDict.TryGetValue(toggler, out data))
                    return false;

                Transform parent = data.parent;
                Transform instigator = toggler.instigator.GetTransform();
                GGame.GameCell cell = toggler.instigator as GGame.GameCell;
                // World position of the cell's grid origin, converted through the cell's parent
                // transform; zero when the instigator is not a GameCell. Below, a cell position
                // takes priority over the instigator's transform.
                Vector3 cellPos = cell ? cell.transform.parent.TransformPoint(cell.grid.GetOriginPosition(cell.row, cell.column)) : Vector3.zero;
                Toggler fx = null;

                if (data.position == FXPosition.Attach)
                {
                    fx = toggler.Instantiate<Toggler>(parent, true);
                    fx.instigator = toggler.instigator;
                    NGUITools.SetLayer(fx.gameObject, parent.gameObject.layer);

                    if (cell)
                    {
                        fx.transform.position = cellPos;
                    }
                    else if (instigator)
                    {
                        fx.transform.position = instigator.position;
                    }
                }
                else if (data.position == FXPosition.Position)
                {
                    fx = toggler.Instantiate<Toggler>(parent, false);
                    fx.instigator = toggler.instigator;
                    if (cell)
                    {
                        fx.transform.position = cellPos;
                    }
                    else if (instigator)
                    {
                        fx.transform.position = instigator.position;
                    }
                }
                else if (data.position == FXPosition.FXCamera && fxCamera)
                {
                    // With a parentCamera, the copy is first placed at the instigator's world
                    // position, then moved to the same screen point and depth as seen by fxCamera.
                    // For example, something drawn at screen (400,300) by the game camera lands at
                    // (400,300) in the FX camera's view.
                    if (data.parentCamera)
                    {
                        fx = toggler.Instantiate<Toggler>(parent ? parent : fxCamera.transform, false);
                        fx.instigator = toggler.instigator;

                        Transform fxTrans = fx.transform;

                        if (cell)
                        {
                            fx.transform.position = cellPos;
                        }
                        else if (instigator)
                        {
                            fx.transform.position = instigator.position;
                        }

                        Vector3 pos = data.parentCamera.WorldToScreenPoint(fxTrans.position);
                        Vector3 newPos = fxCamera.ScreenToWorldPoint(pos);
                        fxTrans.parent = fxCamera.transform;
                        fxTrans.position = newPos;
                        fxTrans.localRotation = toggler.transform.localRotation;
                        fxTrans.localScale = toggler.transform.localScale;
                        NGUITools.SetLayer(fx.gameObject, fxCamera.gameObject.layer);
                    }
                    else
                    {
                        fx = toggler.Instantiate<Toggler>(fxCamera.transform, false);
                        fx.instigator = toggler.instigator;
                        NGUITools.SetLayer(fx.gameObject, fxCamera.gameObject.layer);
                    }
                }

                // Reached with no copy when the mode is FXCamera but no fxCamera was found, or
                // when the mode is Max.
                if (!fx)
                {
                    Logger.LogError("FXManager.Toggle() error : can't instantiate fx '" + data.toggler.name + "' !!!");
                    return false;
                }

                // With no controller, the copy's own toggling is not routed back here, and the
                // copy destroys itself when turned off or left without children.
                fx.controller = null;
				fx.destroyWhenOff = true;
				fx.destroyWhenNoChild = true;
				fx.defaultShow = true;
				
				fx.Toggle(true, false, false);
				
				foreach( Transform child in fx.transform )
				{
					child.gameObject.SetActive( true );
				}
            }
            return true;
        }
    }
}
