/*
 * Moves one reusable army marker toward a city position, one frame at a time. SetStart places and
 * shows it. Update moves it only while isUsed is set. Within 2 units it reports arrival to
 * ShopPanel.EnterOne, and SetStop then hides and resets it for reuse.
 */
using UnityEngine;

namespace PrivoNix
{
    public class ShopArmyData
    {
        /// <summary>
        /// -1 means the marker belongs to no group, and SetStop puts this value back.
        /// </summary>
        public int _groupId = -1;
        public GameObject _go = null;
        private float accumTime = 0;
        private ShopPanel shopPanel;
        public Vector3 MoveDir;
        public Vector3 MoveDir1;
        public ShopArmyData(GameObject _go, ShopPanel shopPanel)
        {
            this._go = _go;
            this.shopPanel = shopPanel;
        }
        public bool isUsed = false;
        public void SetStart(Vector3 fromGo)
        {
            _go.transform.localPosition = fromGo;
            _go.SetActive(true);
            accumTime = 0;
            isUsed = true;
        }
        private void SetStop()
        {
            isUsed = false;
            accumTime = 0;
            _groupId = -1;
            _go.gameObject.SetActive(false);
        }
        public void Update(Vector3 toCity,float Height,float SparkTime,float Speed, float elapseSeconds, float realElapseSeconds)
        {
            if (!isUsed) return;
            accumTime += elapseSeconds;
            Vector3 _direction = toCity - _go.transform.localPosition;
            float _distance = _direction.magnitude;
            if (_distance < 2f)
            {
                // EnterOne runs before SetStop, so the panel still sees the marker's _groupId and
                // isUsed as they were.
                shopPanel.EnterOne(this);
                SetStop();
            }
            else
            {
                // Within 8 units the marker heads straight at the city.
                if (_distance < 8f)
                {
                    _go.transform.Translate(_direction.normalized * elapseSeconds * shopPanel.Speed);
                }
                else
                {
                    // Farther away it follows MoveDir for the first SparkTime seconds and MoveDir1
                    // after that. For example, with SparkTime 0.5 it uses MoveDir at accumTime 0.3
                    // and MoveDir1 at 0.6.
                    if (accumTime < SparkTime)
                    {
                        _go.transform.Translate(MoveDir * elapseSeconds * shopPanel.Speed);
                    }
                    else
                    {
                        _go.transform.Translate(MoveDir1 * elapseSeconds * shopPanel.Speed);
                    }
                }
            }
        }
    }
}
