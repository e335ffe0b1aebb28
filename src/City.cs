/*
 * City entity that grows its garrison over time, shows its fill level and camp colour, and takes
 * hits or reinforcements from arriving soldiers. OnUpdate adds troops once per second through
 * CityData.Spawn, except within three seconds after the city sends troops or is attacked. Once per
 * second it also tweens the plane and the city upward by how full the garrison is. Colours come
 * from the TBPropColor row chosen for the city's camp, with saturation scaled by the fill rate.
 * When the camp changes, ChangeLook swaps the city model for the new camp's prefab after a short
 * delay.
 */
using DG.Tweening;
using GameFramework.DataTable;
using GameFramework.Fsm;
using GameFramework.Procedure;
using MoreMountains.NiceVibrations;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    public class City : Entity
    {
        private CityData _data;
        /// <summary>
        /// Growth, height and colour updates run only while this is true.
        /// </summary>
        public bool IsSpawn { get; set; }
        private float _accumTime;
        private const float IncreaseInterval = 1;
        private bool isStopIncrease = false;
        /// <summary>
        /// Setting it to true restarts the three-second pause before growth resumes.
        /// </summary>
        public bool IsStopIncrease
        {
            get { return isStopIncrease; }
            set
            {
                isStopIncrease = value;
                if (value)
                {
                    _timer = 0;
                }
            }
        }
        private float _timer;
        private const float RespawnInterval = 3;
        /// <summary>
        /// Distance to each other city, filled by CalcAllCitiesDist.
        /// </summary>
        private Dictionary<City, float> distOfCitys;
        private float _calcHegithTimer;
        private const float MaxHeight = 5;
        private const float CalcHeightInterval = 1;
        private MeshRenderer _renderer;
        private Transform cityRoot = null;
        MeshRenderer _towerRender;
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            distOfCitys = new Dictionary<City, float>();
            // Assumes the current procedure is ProcedureMain; the cast throws otherwise.
            ProcedureMain proc = (ProcedureMain)GameEntry.Procedure.CurrentProcedure;
            game = proc.GetGame();
        }
        private Animator animator = null;
        private Game game;
        public CityData GetCityData()
        {
            return _data;
        }

        public void EnterOne()
        {
            _data.EnterOne();
        }
        private float _lastRate = 0;

        /// <summary>
        /// х╜УхЬихЕмхЕ│ф╕нщЗМшЗкх╖▒ш╖Эч┐╢чЪДхоГцЬАш┐С(хЕмхЕ│ш╖Эчж╗)
        /// </summary>
        public float GetDistOfCity(City targetCity)
        {
            // The dictionary indexer throws KeyNotFoundException for this city itself or before
            // CalcAllCitiesDist has run.
            return distOfCitys[targetCity];
        }
        public Dictionary<City, float> GetDistOfCities()
        {
            return distOfCitys;
        }

        private int groupId = -1;
        /// <summary>
        /// швлцФ╗хЗ╗и╖│хКи
        /// </summary>
        public void UnderAttack(SoldierData sd)
        {
            // Pauses growth and restarts the three-second wait.
            IsStopIncrease = true;
            Play("City_Shake");
            _data.UnderAttack(sd.CampId);
            // Checked after CityData.UnderAttack, so it sees the camp as it stands after the hit:
            // vibration is skipped when the attacker's camp is above 0 and the city's camp is -1
            // or above 0.
            if ((_data.CampId > 0 && sd.CampId > 0) || (sd.CampId > 0 && _data.CampId == -1))
                return;
            // Vibrates once per spawn wave; later soldiers carrying the same groupId do not repeat
            // it.
            if (groupId != sd.groupId)
            {
                groupId = sd.groupId;
                if (GameEntry.Setting.GetBool("Player.Shock"))
                {
                    MMVibrationManager.Haptic(HapticTypes.Selection, false, false, null);
                }
            }
        }

        private void Play(string stateName)
        {
            if (animator != null)
            {
                // Restarts the state from its beginning on layer 0, even if it is already playing.
                animator.Play(stateName, 0, 0f);
            }
        }
        /// <summary>
        /// х╖▓чбохоЪцХ░щЗПхЗ║хЕ╡
        /// </summary>
        public void Expedition(int num)
        {
            // Sending troops also pauses growth for three seconds.
            IsStopIncrease = true;
            _data.Expedition(num);

        }
        private int _lastCamp = -1;
        /// <summary>
        /// шобчоЧцпПф╕кхЯОх╕вхИ░хЕ╢ф╗ЦхЯОх╕ВчЪДш╖Эчж╗
        /// </summary>
        public void CalcAllCitiesDist()
        {
            // Skips itself by comparing the dictionary key with CityId. It must run once per show,
            // since Add throws on a city already present; OnHide clears the dictionary.
            foreach (var item in game.cities)
            {
                if (item.Key == _data.CityId)
                {
                    continue;
                }

                float dist = (item.Value.transform.localPosition - this.transform.localPosition).magnitude;
                distOfCitys.Add(item.Value, dist);
            }
            List<KeyValuePair<City, float>> list = new List<KeyValuePair<City, float>>(distOfCitys);

            // Reinserted farthest first, so distances 3, 9 and 5 go back in as 9, 5, 3.
            list.Sort((left, right) => right.Value.CompareTo(left.Value));

            distOfCitys.Clear();
            foreach (var item in list)
            {
                distOfCitys[item.Key] = item.Value;
            }
        }
        protected override void OnShow(object userData)
        {
            base.OnShow(userData);
            _data = userData as CityData;
            _data.Owner = this;
            cityRoot = game.GetCityRoot(_data.CityId);
            // Requires a child named Plane under the root returned by game.GetCityRoot.
            _renderer = cityRoot.Find("Plane").gameObject.GetComponent<MeshRenderer>();

            animator = this.gameObject.GetComponentInChildren<Animator>();
            // The fill rate is garrison over Limite, clamped to 0..1: 15 of 20 gives 0.75 and 30
            // of 20 gives 1.
            _lastRate = (float)_data.ArmyNum / _data.Limite;
            _lastRate = Mathf.Clamp(_lastRate, 0, 1);
            // Cities of camp 0 or above start at the full-rate colour; others get the game's
            // default colour.
            if (_data.CampId >= 0)
            {
                SetMaterialColor(_renderer, GetCityColor(1));

            }
            else
            {
                SetMaterialColor(_renderer, game.defaultColor);
            }
            _accumTime = 0;
        }

        private void CalcHeight(float rate)
        {
            Transform plane = cityRoot.Find("Plane");
            Vector3 planeLoaclPos = plane.localPosition;
            if (_data.CampId >= 0)
            {
                // Height runs from 0 to 5 with the fill rate, so rate 0.4 gives 2; the one-second
                // tween matches the recalculation interval. Cities below camp 0 do not move.
                float h = Mathf.Min(MaxHeight * rate, MaxHeight);
                plane.DOLocalMoveY(h, CalcHeightInterval);
                this.transform.DOLocalMoveY(h, CalcHeightInterval);
            }
            _lastRate = rate;
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            if (IsSpawn == false)
            {
                return;
            }
            // While paused, the timer counts up to 3 s and then clears the pause; any new attack
            // or expedition restarts it through the IsStopIncrease setter.
            if (IsStopIncrease)
            {
                _timer += elapseSeconds;
                if (_timer >= RespawnInterval)
                {
                    IsStopIncrease = false;
                }
            }
            if (!IsStopIncrease)
            {
                // Subtracting the interval keeps leftover time, so growth stays on a
                // one-per-second rhythm with uneven frames.
                _accumTime += elapseSeconds;
                if (_accumTime >= IncreaseInterval)
                {
                    _data.Spawn();
                    _accumTime -= IncreaseInterval;
                }
            }
            float rate = (float)_data.ArmyNum / _data.Limite;
            rate = Mathf.Clamp(rate, 0, 1);
            _calcHegithTimer += elapseSeconds;
            if (_calcHegithTimer >= CalcHeightInterval)
            {
                CalcHeight(rate);
                _calcHegithTimer -= CalcHeightInterval;
            }
            // Colour is refreshed every frame for cities of camp 0 or above.
            if (_data.CampId >= 0)
            {
                SetMaterialColor(_renderer, GetCityColor(rate));
            }
        }
        public void ChangeLook(int newCamp)
        {
            Play("City_Switch");

            StartCoroutine(DelayAction(newCamp));
        }
        public IEnumerator DelayAction(int newCamp)
        {
            // The old model is replaced 0.25 s after City_Switch starts.
            yield return new WaitForSeconds(0.25f);
            GameObject oldCity = this.transform.Find("City").gameObject;
            Object.Destroy(oldCity);
            string cityLook = game.GetCityLookByCamp(newCamp);

            GameObject prefab = null;

            // Takes the first preloaded prefab whose name matches the look returned for the camp.
            foreach (PrefabData item in ProcedurePreload.m_PrefabData)
            {
                if (item.name == cityLook)
                {
                    prefab = item.obj;
                    break;
                }
            }
            // Copies only the prefab's child named City, reparented with a reset local transform
            // so it sits where the old model was.
            GameObject go = GameObject.Instantiate(prefab.transform.Find("City").gameObject);
            go.transform.SetParent(this.transform);
            go.name = "City";
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            _towerRender = go.GetComponent<MeshRenderer>();
            animator = go.GetComponent<Animator>();
            float rate = (float)_data.ArmyNum / _data.Limite;
            rate = Mathf.Clamp(rate, 0, 1);
            if (_data.CampId >= 0)
            {
                // The tower tints the Stronghold material with the table's CityColor.
                SetMaterialColor(_towerRender, GetTowerColor(rate), "Stronghold");

            }
        }

        /// <summary>
        /// шО╖хПЦхЯОх╕ВщвЬш▓Р
        /// </summary>
        public Color GetCityColor(float rate)
        {
            int id = game.GetColorIdByCamp(_data.CampId);

            var prop = GameEntry.DataTable.GetDataTable<TBPropColor>().GetDataRow(id);

            Color color;
            // Table colours are stored as hex strings without the leading '#'.
            ColorUtility.TryParseHtmlString("#" + prop.PlaneColor, out color);
            Color.RGBToHSV(color, out float h, out float s, out float v);

            // Only saturation changes: MinS and MaxS are percentages, interpolated by rate and
            // divided by 100. With MinS 20, MaxS 80 and rate 0.5, s = 0.5.
            s = (prop.MinS + rate * (prop.MaxS - prop.MinS)) / 100;

            color = Color.HSVToRGB(h, s, v);
            return color;
        }
        /// <summary>
        /// шО╖хПЦхЯОх╕Вщб╢щГищвЬшЙ▓
        /// </summary>
        public Color GetTowerColor(float rate)
        {
            int id = game.GetColorIdByCamp(_data.CampId);
            var prop = GameEntry.DataTable.GetDataTable<TBPropColor>().GetDataRow(id);

            Color color;
            ColorUtility.TryParseHtmlString("#" + prop.CityColor, out color);

            return color;
        }

        /// <summary>
        /// шо╛ч╜охЯОх╕ВщвзшЙ▓
        /// </summary>
        public void SetMaterialColor(MeshRenderer render, Color color, string matName = "Unoccupied")
        {
            if (render == null)
                return;
            int index = 0;
            // Picks the last material whose name contains matName, or slot 0 when none matches.
            for (int i = 0; i < render.materials.Length; i++)
            {
                if (render.materials[i].name.Contains(matName))
                {
                    index = i;
                }
            }
            // A property block sets _Color for that one material slot without editing the material
            // asset.
            MaterialPropertyBlock props = new MaterialPropertyBlock();
            props.SetColor(Shader.PropertyToID("_Color"), color);

            render.SetPropertyBlock(props, index);
        }
        protected override void OnHide(bool isShutdown, object userData)
        {
            // Resets height and clears distances, so the next show starts fresh and
            // CalcAllCitiesDist can add them again.
            CalcHeight(0);
            distOfCitys.Clear();
            _accumTime = 0;
            isStopIncrease = false;
            base.OnHide(isShutdown, userData);
        }
    }
}
