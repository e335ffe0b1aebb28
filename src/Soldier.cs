/*
 * Soldier entity that marches from its army's source city to a goal city and then attacks or
 * reinforces it. OnShow registers it with its owning Army and tints it by camp. OnUpdate moves it
 * each frame: first along its fanned direction, then parallel to the army line, and within 8 units
 * straight at the city. Within 2 units it hits or joins the city and hides itself, and OnHide
 * removes it from the army's list.
 */
using GameFramework.DataTable;
using GameFramework.Procedure;
using UnityEngine;
using UnityGameFramework.Runtime;
namespace PrivoNix
{
    public class Soldier : Entity
    {
        private SoldierData _data;

        private float accumTime;
        private float Speed;
        private float SparkTime;
        private float Height;
        private Vector3 _targetPos;

        public SoldierData GetSoldierData()
        {
            return _data;
        }
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Speed, spread time and march height come from TBConst rows 1, 3 and 4, with defaults
            // 8, 0.8 and 8 when a value does not parse.
            IDataTable<TBConst> dt = GameEntry.DataTable.GetDataTable<TBConst>();
            bool isParse = float.TryParse(dt.GetDataRow(3).ConfigValue, out SparkTime);
            SparkTime = isParse ? SparkTime : 0.8f;
            isParse = float.TryParse(dt.GetDataRow(1).ConfigValue, out Speed);
            Speed = isParse ? Speed : 8;
            isParse = float.TryParse(dt.GetDataRow(4).ConfigValue, out Height);
            Height = isParse ? Height : 8;
        }
        protected override void OnShow(object userData)
        {
            base.OnShow(userData);
            _data = (SoldierData)userData;
            _data.Owner.AddSolider(this);
            _data.Speed = Speed;
            // A reused soldier fans out again on its new march.
            accumTime = 0;

            // Lifts the soldier to the march height, keeping its spawn x and z.
            transform.position = new Vector3(transform.position.x, Height, transform.position.z);
            // The model faces opposite MoveDir1, the straight line toward the target.
            transform.GetChild(0).localRotation = Quaternion.LookRotation(-_data.MoveDir1);

            int colorId = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame().GetColorIdByCamp(_data.CampId);
            TBPropColor propColor = GameEntry.DataTable.GetDataTable<TBPropColor>().GetDataRow(colorId);
            Color color;
            ColorUtility.TryParseHtmlString("#" + propColor.SoldierColor, out color);
            MeshRenderer meshRenderer = this.gameObject.GetComponentInChildren<MeshRenderer>();
            if (meshRenderer != null)
            {
                MaterialPropertyBlock props = new MaterialPropertyBlock();
                props.SetColor(Shader.PropertyToID("_Color"), color);
                meshRenderer.SetPropertyBlock(props, 0);


            }
        }
        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            City city = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame().GetCityById(_data.GoalCity);
            accumTime += elapseSeconds;
            // The goal is taken at march height, so only horizontal separation counts.
            Vector3 cityPos = city.transform.localPosition;
            Vector3 goal = new Vector3(cityPos.x, Height, cityPos.z);
            Vector3 dir = goal - this.transform.localPosition;
            float dist = dir.magnitude;
            // A different camp means the city takes a hit, and the same camp adds a troop; either
            // way the soldier is then hidden.
            if (dist < 2)
            {
                if (city.GetCityData().CampId != _data.CampId)
                {
                    city.UnderAttack(_data);
                }
                else
                {
                    city.EnterOne();
                }
                EnterCity();
            }
            else if (dist < 8)
            {
                // Within 8 units it steers straight at the city, whatever the elapsed time.
                transform.Translate(dir.normalized * elapseSeconds * _data.Speed);
            }
            else
            {
                // It fans out along MoveDir for SparkTime seconds, then continues along MoveDir1.
                if (accumTime < SparkTime)
                {
                    transform.Translate(_data.MoveDir * elapseSeconds * _data.Speed);
                }
                else
                {
                    transform.Translate(_data.MoveDir1 * elapseSeconds * _data.Speed);
                }
            }
        }
        public void EnterCity()
        {
            // Returns if already hidden, so a second call has no effect.
            if (!GameEntry.Entity.HasEntity(_data.Id))
            {
                return;
            }
            GameEntry.Entity.HideEntity(_data.Id);
        }
        public void Dead()
        {
            if (!GameEntry.Entity.HasEntity(_data.Id))
            {
                return;
            }
            GameEntry.Entity.HideEntity(_data.Id);
            // A death effect is shown only while the Effect group holds two or fewer entities,
            // which caps how many play at once.
            if (GameEntry.Entity.GetEnityGroupCount("Effect") <= 2)
                GameEntry.Entity.ShowEffect("Kulou", new EffectData(GameEntry.Entity.GenerateId(), 3) { Position = this.transform.position, Rotation = this.transform.rotation });
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio dr1 = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(12);
                GameEntry.Sound.PlaySound(AssetUtility.GetUISoundAsset(dr1.AudioName), "UI");
            }


        }
        protected override void OnHide(bool isShutdown, object userData)
        {
            base.OnHide(isShutdown, userData);
            // Leaves the army's list however it was hidden, so Army.ArmyNum reaches zero only once
            // every soldier is gone.
            _data.Owner.RemoveSolider(this);
        }
        private void ChangeLook()
        {

        }
    }
}
