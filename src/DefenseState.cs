/*
 * Runs one wave like the attack state, but picks its target differently, then returns to
 * IdleState. OnEnter gathers the camp's cities and the senders that hold enough armies.
 * GetTargetCity starts from the camp's strongest city and returns an unowned city from its
 * distance map if there is one. Otherwise it returns another city the camp already owns, so armies
 * gather there. OnUpdate fires one StartFight event per sender, then waits in AS_RUNING until
 * OnArmyDestroy has flagged every sender as arrived; that handler is active only between OnEnter
 * and OnLeave.
 */
using System.Collections.Generic;

using GameFramework.Fsm;

using UnityEngine;

namespace PrivoNix
{
    public class DefenseState : FsmState<AIAgent>
    {
        List<City> _occupyCities;
        AttackStatus _status;
        City _targetCity;
        List<City> _froms;
        /// <summary>
        /// Keyed by sender city id. A value becomes true once that sender's army is reported
        /// destroyed at the target.
        /// </summary>
        Dictionary<int, bool> _finishDict;

        protected override void OnInit(IFsm<AIAgent> fsm)
        {
            _occupyCities = new List<City>();
            _froms = new List<City>();
            _finishDict = new Dictionary<int, bool>();
        }

        public City GetMostSoldierNumberCity()
        {
            City maxCity = null;
            // Because the count starts at zero, null is returned when every owned city holds zero
            // armies. Ties keep the earlier city.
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

        protected override void OnEnter(IFsm<AIAgent> fsm)
        {
            // Paired with the Unsubscribe in OnLeave, so arrival reports are handled only while
            // this state is current.
            GameEntry.Event.Subscribe(DstroyArmyEventArgs.EventId, OnArmyDestroy);

            var game = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame();
            var agentData = fsm.Owner.GetData();
            int campId = agentData.CampId;
            _occupyCities.Clear(); _froms.Clear(); _finishDict.Clear();
            foreach (var kv in game.cities)
            {
                if (kv.Value.GetCityData().CampId == campId)
                    _occupyCities.Add(kv.Value);
            }

            _status = AttackStatus.AS_INIT;
            CheckFromCities(agentData);
        }

        private void CheckFromCities(AIAgentData data)
        {
            foreach (var oneCity in _occupyCities)
            {
                // Unlike the attack state, the product is not floored. Limite 45 and Percent 0.5
                // give 22.5, so 22 armies fail and 23 pass.
                if (oneCity.GetCityData().ArmyNum >= oneCity.GetCityData().Limite * data.Percent)
                {
                    _froms.Add(oneCity);
                    _finishDict[oneCity.GetCityData().CityId] = false;
                }
            }
        }

        private City GetTargetCity()
        {
            City emptyCity = null;
            City enemyCity = null;

            var city = GetMostSoldierNumberCity();
            if (city == null) return null;

            var distDict = city.GetDistOfCities();
            foreach (var cityDist in distDict)
            {
                var data = cityDist.Key.GetCityData();
                // An unowned city (CampId -1) found in this scan wins outright, and the last match
                // in enumeration order is the one kept.
                if (data.CampId == -1)
                    emptyCity = cityDist.Key;
                if (data.CampId >= 0 && data.CampId != city.GetCityData().CampId)
                    enemyCity = cityDist.Key;
            }

            if (emptyCity != null) return emptyCity;

            foreach (var cityDist in distDict)
            {
                if (cityDist.Key.GetCityData().CampId != city.GetCityData().CampId)
                {
                    emptyCity = cityDist.Key;
                }
            }

            // Copies the owned cities and removes the strongest one. A single remaining city is
            // returned directly. Several give a random pick, since the int Random.Range excludes
            // its upper bound. If none remain, the last enemy city found above is returned.
            var tmpList = new List<City>();
            tmpList.AddRange(_occupyCities);
            tmpList.Remove(city);
            if (tmpList.Count == 1)
                return tmpList[0];

            if (tmpList.Count > 1)
            {
                int index = UnityEngine.Random.Range(0, tmpList.Count);
                return tmpList[index];
            }

            return enemyCity;
        }

        protected override void OnUpdate(IFsm<AIAgent> fsm, float elapseSeconds, float realElapseSeconds)
        {
            // With no senders, a change to IdleState is requested, and the rest of this update
            // still runs.
            if (_froms.Count <= 0) ChangeState<IdleState>(fsm);
            if (_status == AttackStatus.AS_INIT)
            {
                // A null target keeps _status at AS_INIT, so the choice is retried on each update.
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
            // Only a listed sender reaching the current target sets its flag. Every report still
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
