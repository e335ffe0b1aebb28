/*
 * Runs one wave aimed at the weakest foreign city, then returns to IdleState. OnEnter gathers the
 * camp's cities and picks as senders those holding at least the floored share of their limit.
 * GetTargetCity starts from the camp's strongest city and scans its distance map for the city
 * outside the camp, unowned or enemy, with the fewest armies. OnUpdate fires one StartFight event
 * per sender at that target. OnArmyDestroy, subscribed only while the state is active, flags
 * senders as they arrive until all are done.
 */
using System.Collections.Generic;

using GameFramework.Fsm;

using UnityEngine;

namespace PrivoNix
{
    public class ManiaState : FsmState<AIAgent>
    {
        List<City> _occupyCities;
        AttackStatus _status;
        List<City> _froms;
        /// <summary>
        /// Keyed by sender city id, with true once that sender's army is reported destroyed at the
        /// target.
        /// </summary>
        Dictionary<int, bool> _finishDict;
        City _targetCity;

        protected override void OnInit(IFsm<AIAgent> fsm)
        {
            _occupyCities = new List<City>();
            _froms = new List<City>();
            _finishDict = new Dictionary<int, bool>();
        }

        protected override void OnEnter(IFsm<AIAgent> fsm)
        {
            // Paired with the Unsubscribe in OnLeave, so the handler runs only while this state is
            // current.
            GameEntry.Event.Subscribe(DstroyArmyEventArgs.EventId, OnArmyDestroy);

            var game = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame();
            _occupyCities.Clear(); _froms.Clear(); _finishDict.Clear();

            var agentData = fsm.Owner.GetData();
            int campId = agentData.CampId;
            foreach (var kv in game.cities)
            {
                if (kv.Value.GetCityData().CampId == campId)
                    _occupyCities.Add(kv.Value);
            }

            _status = AttackStatus.AS_INIT;
            CheckFromCities(agentData);
        }

        private void CheckFromCities(AIAgentData agentData)
        {
            foreach (var oneCity in _occupyCities)
            {
                CityData cityData = oneCity.GetCityData();
                // Limite 45 and Percent 0.5 floor to 22, so a city with 22 armies becomes a
                // sender.
                if (cityData.ArmyNum >= Mathf.FloorToInt(cityData.Limite * agentData.Percent))
                {
                    _froms.Add(oneCity);
                    _finishDict[oneCity.GetCityData().CityId] = false;
                }
            }
        }

        public City GetMostSoldierNumberCity()
        {
            City maxCity = null;
            // A zero starting count means all-empty cities give null, and on a tie the first city
            // listed wins.
            int maxArmyNum = 0;
            foreach (City city in _occupyCities)
            {
                var cityData = city.GetCityData();
                if (cityData.ArmyNum > maxArmyNum)
                {
                    maxArmyNum = cityData.ArmyNum;
                    maxCity = city;
                }
            }

            return maxCity;
        }

        private City GetTargetCity()
        {
            City targetCity = null;

            var city = GetMostSoldierNumberCity();
            if (city == null) return null;

            // A foreign city is chosen only if it is strictly weaker than the strongest city's own
            // count. With 40 at home and foreign cities holding 35 and 10, the one with 10 is
            // picked. If none holds fewer than 40, null is returned and the search repeats next
            // update.
            int minSoldierNum = city.GetCityData().ArmyNum;
            var distDict = city.GetDistOfCities();
            foreach (var cityDist in distDict)
            {
                // This compares against the strongest city's camp, so unowned cities (CampId -1)
                // count as candidates too.
                if (cityDist.Key.GetCityData().CampId != city.GetCityData().CampId)
                {
                    var cityData = cityDist.Key.GetCityData();
                    int num = cityData.ArmyNum;
                    if (num < minSoldierNum)
                    {
                        minSoldierNum = num;
                        targetCity = cityDist.Key;
                    }
                }
            }

            return targetCity;
        }

        protected override void OnUpdate(IFsm<AIAgent> fsm, float elapseSeconds, float realElapseSeconds)
        {
            // With no senders, a change to IdleState is requested, but the steps below still run
            // in this update.
            if (_froms.Count <= 0) ChangeState<IdleState>(fsm);
            if (_status == AttackStatus.AS_INIT)
            {
                _targetCity = GetTargetCity();
                if (_targetCity != null)
                    _status = AttackStatus.AS_BEGIN;
            }

            if (_status == AttackStatus.AS_BEGIN)
            {
                for (int i = 0; i < _froms.Count; i++)
                {
                    var from = _froms[i];
                    GameEntry.Event.Fire(this, StartFightEventArgs.Create(
                        from.GetCityData().CityId, _targetCity.GetCityData().CityId,
                        from.GetCityData().CampId));
                }
                _status = AttackStatus.AS_RUNING;
            }

            if (_status == AttackStatus.AS_END)
            {
                ChangeState<IdleState>(fsm);
            }
        }

        private void OnArmyDestroy(object sender, GameFramework.Event.GameEventArgs e)
        {
            if (_status != AttackStatus.AS_RUNING) return;
            var ee = (DstroyArmyEventArgs)e;
            // Only a listed sender reaching the current target sets its flag, while every report
            // reruns the completion check.
            if (ee.ToCity == _targetCity.GetCityData().CityId && _finishDict.ContainsKey(ee.FromCity))
            {
                _finishDict[ee.FromCity] = true;
            }
            bool allFinished = true;
            foreach (var finish in _finishDict)
            {
                if (!finish.Value)
                {
                    allFinished = false;
                    break;
                }
            }

            if (allFinished)
                _status = AttackStatus.AS_END;
        }

        protected override void OnLeave(IFsm<AIAgent> fsm, bool isShutdown)
        {
            GameEntry.Event.Unsubscribe(DstroyArmyEventArgs.EventId, OnArmyDestroy);
        }

        protected override void OnDestroy(IFsm<AIAgent> fsm)
        {

        }

    }

}
