/*
 * Wraps a city-info GameObject so a GameFramework object pool can hold it, and keeps a city's army
 * count shown on a "Num" text child. CityInfoObject is taken from ReferencePool through Create and
 * destroys its GameObject when the pool releases it. CityInfoItem finds the Text once and copies
 * ArmyNum into it on each Update call.
 */
using GameFramework;
using GameFramework.ObjectPool;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoNix
{
    public class CityInfoObject : ObjectBase
    {
        public static CityInfoObject Create(object target)
        {
              CityInfoObject cityInfoObject =ReferencePool.Acquire<CityInfoObject>();
            // Initialize stores the object as Target, which Release later casts back to
            // GameObject.
            cityInfoObject.Initialize(target);
            return  cityInfoObject;
        }
        protected override void Release(bool isShutdown)
        {
            GameObject cityInfo = (GameObject)Target;
            if(cityInfo!=null)
            {
                 GameObject.Destroy(cityInfo);
            }
        }
    }
    public class CityInfoItem
    {
        private CityData _data;
        private Text _numText;
        private GameObject _gameObject;
        public CityInfoItem(GameObject go,CityData data)
        {
            _gameObject = go;
            _data = data;
            // If there is no child named "Num", Find returns null and this line throws.
            _numText = go.transform.Find("Num").gameObject.GetComponent<Text>();
        }
        public void Update()
        {
            _numText.text = _data.ArmyNum.ToString();
        }
        public void Destroy()
        {
            GameObject.Destroy(_gameObject);
        }
    }
}
