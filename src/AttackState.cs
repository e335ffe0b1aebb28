/*
 * Runs one attack wave for the agent's camp and then returns to IdleState. OnEnter collects the
 * cities the camp owns and keeps as senders those holding enough armies, each with an unfinished
 * flag. OnUpdate steps _status from AS_INIT through AS_BEGIN, where one StartFight event per
 * sender is fired at a single target, to AS_RUNING. OnArmyDestroy is subscribed only while the
 * state is active. It flags each sender whose army reaches the target, and once every flag is set
 * OnUpdate goes back to IdleState.
 */
using System.Collections.Generic;

using GameFramework.Fsm;

using UnityEngine;

namespace PrivoNix
{
    public class AttackState : FsmState<AIAgent>
    {
        List<City> _occupyCities;
        AttackStatus _status;
        City _targetCity;
        List<City> _froms;
        /// <summary>
        /// Keyed by sender city id. A value turns true when that sender's army is reported
        /// destroyed at the target.
        /// </summary>
        Dictionary<int, bool> _finishDict;

        protected override void OnInit(IFsm<AIAgent> fsm)
        {
            _occupyCities = new List<City>();
            _froms = new List<City>();
            _finishDict = new Dictionary<int, bool>();
        }

        protected override void OnEnter(IFsm<AIAgent> fsm)
        {
            // Paired with the Unsubscribe in OnLeave, so the handler only hears events while this
            // state is current.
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
                // A city sends when its armies reach the floored share of its limit. Limite 45 and
                // Percent 0.5 give 22, so 22 armies are enough.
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
            // Starting at zero means a camp whose cities all hold zero armies yields null. On a
            // tie, the first city in _occupyCities wins.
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
            City emptyCity = null;
            City enemyCity = null;

            var city = GetMostSoldierNumberCity();
            if (city == null) return null;

            var distDict = city.GetDistOfCities();
            // Keeps the last unowned entry and the last enemy entry in the map's enumeration
            // order. An unowned city (CampId -1) is preferred over an enemy one.
            foreach (var cityDist in distDict)
            {
                var data = cityDist.Key.GetCityData();
                if (data.CampId == -1)
                    emptyCity = cityDist.Key;
                if (data.CampId >= 0 && data.CampId != city.GetCityData().CampId)
                    enemyCity = cityDist.Key;
            }

            if (emptyCity != null) return emptyCity;
            return enemyCity;
        }

        protected override void OnUpdate(IFsm<AIAgent> fsm, float elapseSeconds, float realElapseSeconds)
        {
            // With no senders, a change to IdleState is requested, but the checks below still run
            // in this same update.
            if (_froms.Count <= 0) ChangeState<IdleState>(fsm);
            if (_status == AttackStatus.AS_INIT)
            {
                // A null target leaves _status at AS_INIT, so the search repeats on every update.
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
                // Moving to AS_RUNING right after firing stops the orders from being sent again on
                // the next frame.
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
            // Only a report from a listed sender at the current target sets a flag. Any other
            // report still reruns the completion check below.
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
