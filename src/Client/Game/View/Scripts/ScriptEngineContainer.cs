/*
 * Runs script commands against a scene, keeping each object a script creates in objectDict under
 * its script name so later commands can move, place, re-skin, animate or delete it. Raw command
 * arguments go through the ScriptVar singleton, whose ReplaceString and FloatParse turn them into
 * names and numbers before use. Methods that take a completion callback call it either at once or
 * when a tween or animation ends, chosen by a "MovedWait" finish argument, and the caller waits on
 * that callback. Many methods have empty bodies for a scene-specific subclass to override, and End
 * returns every tracked object to the pool.
 */
using System;
using System.Collections.Generic;
using Client.Framework.Core;
using Client.Framework.Pools;
using Client.Framework.Scripts;
using Client.Game.Model.Master;
using Client.Game.View.Objects;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

namespace Client.Game.View.Scripts
{
	public class ScriptEngineContainer : MonoBehaviour
	{
        /// <summary>
        /// Parent under which CreateObject places every created object.
        /// </summary>
        [SerializeField]
        protected Transform objectRoot;
        /// <summary>
        /// Pointer object that subclasses place beside a masked area.
        /// </summary>
        [SerializeField]
        protected Transform arrowObject;

        /// <summary>
        /// Maps a script-given name to its pooled instance; a repeated name replaces the entry, and
        /// entries leave only through DeleteObject or DeleteAllObject.
        /// </summary>
        protected Dictionary<string, GameObject> objectDict = new Dictionary<string, GameObject>();

        public virtual void Initialize()
        {

        }

        public virtual void CreateBg(ScriptCommandModel script)
        {

        }

        public virtual void HideBg()
        {

        }

        public virtual void CreateMaskBg(ScriptCommandModel script)
        {

        }

        public virtual void HideMaskBg()
        {

        }

        /// <summary>
        /// Subclasses decide when onTouched runs; this base does nothing with it.
        /// </summary>
        public virtual void TouchArea(ScriptCommandModel script, Action onTouched)
        {
        }

		/// <summary>
		/// arg2 names a scene object and arg3 the message sent to it; onFinished runs here when
		/// arg1 is "Imidiate" or no such object is there, otherwise the receiver is left to finish
		/// the step.
		/// </summary>
		public virtual void CustumExecute(ScriptCommandModel script, Action onFinished)
        {
            var objectName = script.arg2;
            // GameObject.Find only finds active objects, so an inactive target counts as missing
            // and the step finishes at once.
            var g = GameObject.Find(objectName);
            if (g != null)
            {
                g.SendMessage(script.arg3);
            }
            if (script.arg1 == "Imidiate" || g == null)
            {
                onFinished();
            }
        }

        public virtual void OpenDialog(ScriptCommandModel script)
        {

        }

        public virtual void CloseDialog(ScriptCommandModel script)
        {
            // arg1 is the dialog object's name; a missing object is skipped without any log.
            var objectName = script.arg1;
            var g = GameObject.Find(objectName);
            if (g != null)
            {
                g.SendMessage("Close");
            }
        }

        public virtual void CreateObject(ScriptCommandModel script, Action onFinish)
        {
            // arg1 is the dictionary key and arg2 the pooled resource name; position, depth and
            // scale are applied by SetObject below, which reads the same script.
            var objectName = SceneSingleton<ScriptVar>.Instance.ReplaceString(script.arg1);
            var resName = SceneSingleton<ScriptVar>.Instance.ReplaceString(script.arg2);
            var x = SceneSingleton<ScriptVar>.Instance.FloatParse(script.arg3);
            var y = SceneSingleton<ScriptVar>.Instance.FloatParse(script.arg4);

            // A resource that is not loaded ends the step at once without creating anything, so
            // the script keeps running.
            if (!GameSingleton<ResourceManager>.Instance.IsGet(resName))
            {
                Debug.LogAssertionFormat("ScriptEngine : Resource[{0}]がロードされていません", resName);
                onFinish();
                return;
            }

            var g = ObjectPool.Instance.CreateGameObject(resName);

            Debug.Assert(g != null, "Assert Failed!!");

            // Reusing a name returns the earlier object to the pool before the entry is replaced.
            if (objectDict.ContainsKey(objectName))
            {
                ObjectPool.Instance.DestroyPool(objectDict[objectName]);
            }
            objectDict[objectName] = g;
            // The object starts from a neutral transform under objectRoot before SetObject applies
            // the script's values.
            g.transform.SetParent(objectRoot);
            g.transform.localPosition = Vector3.zero;
            g.transform.localScale = Vector3.one;
            g.transform.rotation = Quaternion.identity;

            var catContainer = g.GetComponent<CatContainer>();

            // Only objects with a CatContainer get their Spine mesh put on the UI sorting layer;
            // others keep the prefab's setting.
            if (catContainer)
            {
                catContainer.spine.GetComponent<MeshRenderer>().sortingLayerName = "UI";
            }

            SetObject(script);

            onFinish();
        }

        public virtual void DeleteObject(ScriptCommandModel script)
        {
            var objectName = SceneSingleton<ScriptVar>.Instance.ReplaceString(script.arg1);

            // An unknown name only logs an error; nothing is thrown.
            if (!objectDict.ContainsKey(objectName))
            {
                Debug.LogErrorFormat("[ScriptEngine] DeleteObject({0})がありません", objectName);
                return;
            }

            ObjectPool.Instance.DestroyPool(objectDict[objectName]);
            objectDict.Remove(objectName);
        }

        public virtual void DeleteAllObject()
        {
            // Every entry goes back to the pool and the map is emptied after the loop, since
            // removing entries inside the foreach would invalidate the enumeration.
            foreach (var key in objectDict.Keys)
            {
                ObjectPool.Instance.DestroyPool(objectDict[key]);
            }
            objectDict.Clear();
        }

        public virtual void MoveObject(ScriptCommandModel script, Action onFinish)
        {
            var objectName = SceneSingleton<ScriptVar>.Instance.ReplaceString(script.arg1);
            var x = SceneSingleton<ScriptVar>.Instance.FloatParse(script.arg3);
            var y = SceneSingleton<ScriptVar>.Instance.FloatParse(script.arg4);
            var duration = SceneSingleton<ScriptVar>.Instance.FloatParse(script.arg5);
            // arg2 is not read; arg3 and arg4 are the target local position and arg5 the tween
            // length in seconds.
            var finishTiming = SceneSingleton<ScriptVar>.Instance.ReplaceString(script.arg6);

            // A missing name still calls onFinish, so the script does not stall on it.
            if (!objectDict.ContainsKey(objectName))
            {
                Debug.LogErrorFormat("[ScriptEngine] MoveObject({0})がありません", objectName);
                onFinish();
                return;
            }

            // With "MovedWait", onFinish runs when the DOTween move completes; any other value
            // lets the script go on while the object is still moving.
            if (finishTiming == "MovedWait")
            {
                objectDict[objectName].transform.DOLocalMove(new Vector3(x, y, 0), duration).OnComplete(() => onFinish());
            }
            else
            {
                objectDict[objectName].transform.DOLocalMove(new Vector3(x, y, 0), duration);
                onFinish();
            }
        }

        public virtual void SetObject(ScriptCommandModel script)
        {
            var objectName = SceneSingleton<ScriptVar>.Instance.ReplaceString(script.arg1);
            var x = SceneSingleton<ScriptVar>.Instance.FloatParse(script.arg3);
            var y = SceneSingleton<ScriptVar>.Instance.FloatParse(script.arg4);
            // Depth arg5 becomes a negative z a tenth its size: arg5 = 3 gives z = -0.3.
            var z = -SceneSingleton<ScriptVar>.Instance.FloatParse(script.arg5) * 0.1f;
            // Scale arg6 is multiplied by 100, and a negative value mirrors only x because y takes
            // the absolute value: arg6 = -0.5 gives scale (-50, 50, 1).
            var scale = 100f * SceneSingleton<ScriptVar>.Instance.FloatParse(script.arg6);

            if (!objectDict.ContainsKey(objectName))
            {
                Debug.LogErrorFormat("[ScriptEngine] SetObject({0})がありません", objectName);
                return;
            }

            // The object must carry a RectTransform; x and y set its anchored position, not its
            // local position.
            var instance = objectDict[objectName].GetComponent<RectTransform>();
            instance.anchoredPosition = new Vector2(x, y);
            instance.transform.localScale = new Vector3(scale, Mathf.Abs(scale), 1f);

            // z is written afterwards through localPosition, keeping the x and y that
            // anchoredPosition produced.
            var oldPos = objectDict[objectName].transform.localPosition;
            objectDict[objectName].transform.localPosition = new Vector3(oldPos.x, oldPos.y, z);
        }

        public virtual void SetSkin(ScriptCommandModel script)
        {
            var objectName = SceneSingleton<ScriptVar>.Instance.ReplaceString(script.arg1);
            var skin = SceneSingleton<ScriptVar>.Instance.ReplaceString(script.arg2);

            if (!objectDict.ContainsKey(objectName))
            {
                Debug.LogErrorFormat("[ScriptEngine] SetSkin({0})がありません", objectName);
                return;
            }

            // Skins can only be set on objects with a CatContainer; others log an error and stay
            // as they are.
            var catContainer = objectDict[objectName].GetComponent<CatContainer>();

            if (catContainer == null)
            {
                Debug.LogErrorFormat("[ScriptEngine] Animation({0})はアニメーションを設定できません", objectName);
                return;
            }

            catContainer.spine.SetSkin(skin);
        }

        public virtual void Animation(ScriptCommandModel script, Action onFinished)
        {
            var objectName = SceneSingleton<ScriptVar>.Instance.ReplaceString(script.arg1);
            var animationName = SceneSingleton<ScriptVar>.Instance.ReplaceString(script.arg2);
            var timeScale = SceneSingleton<ScriptVar>.Instance.FloatParse(script.arg3);
            var loop = SceneSingleton<ScriptVar>.Instance.ReplaceString(script.arg4);
            // arg5 is not read; arg4 equal to "loop" makes the animation repeat, and any other
            // value plays it once.
            var finishTiming = SceneSingleton<ScriptVar>.Instance.ReplaceString(script.arg6);

            if (!objectDict.ContainsKey(objectName))
            {
                Debug.LogErrorFormat("[ScriptEngine] Animation({0})がありません", objectName);
                onFinished();
                return;
            }

            var catContainer = objectDict[objectName].GetComponent<CatContainer>();

            if (catContainer == null)
            {
                Debug.LogErrorFormat("[ScriptEngine] Animation({0})はアニメーションを設定できません", objectName);
                onFinished();
                return;
            }

            catContainer.spine.SetAnimationSpeed(timeScale);
            // The callback given to Play only acts under "MovedWait"; every other timing finishes
            // below, right after the animation starts.
            catContainer.spine.Play(animationName, loop == "loop" ? true : false, () =>
            {
                if (finishTiming == "MovedWait")
                {
                    onFinished();
                }
            });

            if (finishTiming != "MovedWait")
            {
                onFinished();
            }
        }

        public virtual void AnimationStop(ScriptCommandModel script)
        {

        }

        /// <summary>
        /// Finishes at once; no animation is awaited here.
        /// </summary>
        public virtual void AnimationWait(ScriptCommandModel script, Action onFinish)
        {
            onFinish();
        }

        public virtual void Equipment(ScriptCommandModel script)
        {

        }

        public virtual void Text(ScriptCommandModel script, Action onFinish)
        {

        }

        public virtual void HideText()
        {

        }

        /// <summary>
        /// Clears all script-created objects; subclasses add their own cleanup around this call.
        /// </summary>
        public virtual void End()
        {
            DeleteAllObject();
        }

        public virtual void SetTouchable(bool active)
        {

        }
	}
}
