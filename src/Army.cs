/*
 * Runs one march of soldiers from a source city to a target city. Init caches both cities and
 * reads the fan angle from the TBConst table. Update then calls SpawnSolider every 0.25 seconds,
 * taking up to five troops from the source city each time, until that city is empty or as many
 * soldiers have registered as it held at Init. Soldiers join the soldiers list through AddSolider
 * when shown and leave it through RemoveSolider when hidden. Each Update also tests this army's
 * soldiers against every other-camp army in the game's list and kills pairs that come too close.
 */
using DG.Tweening;
using GameFramework.DataTable;
using GameFramework.Event;
using System.Collections.Generic;
using Unity.Jobs;
using UnityEngine;
using UnityGameFramework.Runtime;
namespace PrivoNix
{
    public class Army
    {
        public int Index;
        public int fromCityId;
        public int toCityId;
        public int totalNum;
        public bool IsSpawnOver;
        public int ArmyNum { get { return soldiers.Count; } }
        /// <summary>
        /// Source city's army count at Init; spawning stops once this many soldiers have registered
        /// through AddSolider.
        /// </summary>
        private int _targetNum;
        /// <summary>
        /// Soldiers registered through AddSolider since Init; Destroy sets it back to 0.
        /// </summary>
        private int _count;
        public int Camp;
        private const float SpawnInterval = 0.25f;
        private List<Soldier> soldiers;
        private float accumTime;
        private Vector3 _direction;
        /// <summary>
        /// Soldiers requested from the entity system so far; IsFinished compares it with _count.
        /// </summary>
        private int _totalSpawn;
        private float _angle;
        private float _height;
        private City _fromCity;
        private City _toCity;
        private Game game;
        /// <summary>
        /// Indexes of armies that have already tested their soldiers against this one; see
        /// CheckCollision.
        /// </summary>
        private List<int> _collsionList;
        /// <summary>
        /// Incremented once per spawn wave and stamped on each soldier as groupId, so all soldiers
        /// of one wave share a value.
        /// </summary>
        private int tempGroup = 1;
        private string _soldierLook = string.Empty;
        /// <summary>
        /// Reused buffers: DoCalcJob fills them with this army's and the other army's soldiers that
        /// met, and CheckSoliders kills them.
        /// </summary>
        List<Soldier> deathList1 = new List<Soldier>();
        List<Soldier> deathList2 = new List<Soldier>();

        public void Init(int index, int fromId, int toId, int camp)
        {
            Index = index;
            fromCityId = fromId;
            toCityId = toId;
            Camp = camp;
            IsSpawnOver = false;
            _count = 0;
            // Assumes the current procedure is ProcedureMain; the cast throws otherwise.
            ProcedureMain proc = (ProcedureMain)GameEntry.Procedure.CurrentProcedure;
            game = proc.GetGame();
            _fromCity = game.GetCityById(fromCityId);
            _toCity = game.GetCityById(toCityId);
            _targetNum = _fromCity.GetCityData().ArmyNum;
            soldiers = new List<Soldier>();
            IDataTable<TBConst> dt = GameEntry.DataTable.GetDataTable<TBConst>();
            // The fan angle in degrees between neighbouring soldiers comes from TBConst row 2,
            // falling back to 10 if the value does not parse.
            bool isParse = float.TryParse(dt.GetDataRow(2).ConfigValue, out _angle);
            _angle = isParse ? _angle : 10;
            isParse = float.TryParse(dt.GetDataRow(4).ConfigValue, out _height);
            _height = isParse ? _height : 8;
            // Flattened onto the ground plane before normalizing, so a height difference between
            // the cities does not tilt the march.
            _direction = (_toCity.transform.position - _fromCity.transform.position);
            _direction = Vector3.ProjectOnPlane(_direction, Vector3.up);
            _direction.Normalize();
            accumTime = 0;
            _totalSpawn = 0;
            _soldierLook = game.GetSoldierLookByCamp(camp);
            tempGroup = 1;
            _collsionList = new List<int>();
        }
        /// <summary>
        /// д╛Ычв░цТЮхИнц┤╗
        /// </summary>
        public bool CanColled(int index)
        {
            if (_collsionList.Contains(index))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// цЈТхЕечв░цТЮхИш░Ч
        /// </summary>
        public void Colled(int index)
        {
            _collsionList.Add(index);
        }
        public void SpawnSolider()
        {
            // Takes five troops when the city holds more than five, otherwise all it has: 12 gives
            // 5, 5 gives 5, 3 gives 3, and 0 spawns nothing.
            var count = (_fromCity.GetCityData().ArmyNum - 5) > 0 ? 5 : _fromCity.GetCityData().ArmyNum;
            totalNum += count;
            tempGroup++;
            // Offsets in units of _angle, so with the default angle a full wave fans out at 0,
            // -10, +10, -20 and +20 degrees; five entries cover the largest count.
            int[] fanSteps = new[] { 0, -1, 1, -2, 2 };
            for (int i = 0; i < count; ++i)
            {
                float angle = fanSteps[i] * _angle;
                Vector3 pos = _fromCity.transform.position;
                Vector3 dir = Quaternion.AngleAxis(angle, Vector3.up) * _direction;
                // MoveDir is the fanned direction and MoveDir1 the straight line to the target;
                // Soldier follows the first early in the march and the second afterwards.
                SoldierData data = new SoldierData(GameEntry.Entity.GenerateId(), 2) { Position = pos, MoveDir = dir, MoveDir1 = _direction, GoalCity = toCityId, ExpeditionIndex = Index, CampId = Camp, groupId = tempGroup };
                data.Owner = this;
                GameEntry.Entity.ShowSoldier(_soldierLook, data);
            }
            // Troops leave the city when they are requested, before their entities are shown.
            _fromCity.Expedition(count);
            _totalSpawn += count;
        }
        public bool IsFinished()
        {
            // _count only grows, so this also waits until every soldier requested has registered.
            return IsSpawnOver && ArmyNum == 0 && _count >= _totalSpawn;
        }

        private void CheckCollision()
        {
            // When this army tests another, it adds its own index to the other's list, so the
            // other skips this pair and each pair is tested from one side only.
            for (int i = 0; i < game.ArmiesList.Count; i++)
            {
                Army item = game.ArmiesList[i];
                // A matching Index means the same army; allies and empty armies are skipped too.
                if (item.Index != Index && item.Camp != Camp && item.soldiers.Count > 0 && this.soldiers.Count > 0)
                {
                    if (this.CanColled(item.Index))
                    {
                        CheckSoliders(item.soldiers);
                        item.Colled(Index);
                    }
                }
            }
        }
        void DoCalcJob(List<Soldier> soldiersList)
        {
            // TempJob memory has to be released within a few frames; all three arrays are disposed
            // at the end of this method, after the job completes.
            var froms = new Unity.Collections.NativeArray<Unity.Mathematics.float3>(soldiers.Count, Unity.Collections.Allocator.TempJob);
            var tos = new Unity.Collections.NativeArray<Unity.Mathematics.float3>(soldiersList.Count, Unity.Collections.Allocator.TempJob);
            var results = new Unity.Collections.NativeArray<float>(soldiers.Count * soldiersList.Count, Unity.Collections.Allocator.TempJob);
            for (int i = 0; i < soldiers.Count; i++)
            {
                froms[i] = soldiers[i].transform.localPosition;
            }
            for (int j = 0; j < soldiersList.Count; j++)
            {
                tos[j] = soldiersList[j].transform.localPosition;
            }
            var job = new CalacDestJob()
            {
                froms = froms,
                tos = tos,
                results = results
            };
            // Scheduled in batches of 16 and completed at once, so the results are ready on the
            // next line.
            var jobHandle = job.Schedule(results.Length, 16);
            jobHandle.Complete();


            // Results are read in blocks of froms.Length: k picks the other army's soldier and v
            // this army's. With 3 own and 2 enemy soldiers, i = 4 gives k = 1, v = 1.
            for (int i = 0; i < results.Length; i++)
            {
                int k = i / froms.Length;
                int v = i - k * froms.Length;
                // A result below 1 counts as contact and marks both soldiers; one soldier can be
                // listed several times.
                if (results[i] < 1f)
                {
                    deathList1.Add(soldiers[v]);
                    deathList2.Add(soldiersList[k]);
                }
            }

            froms.Dispose();
            tos.Dispose();
            results.Dispose();
        }
        private void CheckSoliders(List<Soldier> soldiersList)
        {
            deathList1.Clear();
            deathList2.Clear();
            DoCalcJob(soldiersList);
            // Killing happens after the scan, so the soldier lists do not change while DoCalcJob
            // indexes them; repeat entries hit the HasEntity check in Dead and return.
            foreach (var item in deathList1)
            {
                item.Dead();
            }
            foreach (var item in deathList2)
            {
                item.Dead();
            }
        }

        public void Update(float elapseSeconds, float realElapseSeconds)
        {
            if (IsSpawnOver == false)
            {
                // The timer resets to 0 rather than subtracting, so time past 0.25 s is dropped.
                accumTime += elapseSeconds;
                if (accumTime >= SpawnInterval)
                {
                    SpawnSolider();
                    accumTime = 0;
                }

                // Spawning ends when the source city is empty or when as many soldiers have
                // registered as the city held at Init.
                if (_fromCity.GetCityData().ArmyNum <= 0 || _count >= _targetNum)
                {
                    IsSpawnOver = true;

                    tempGroup = 1;
                }
            }

            // Runs every frame, including after spawning ends, while soldiers are still marching.
            CheckCollision();
        }

        public void AddSolider(Soldier s)
        {
            soldiers.Add(s);
            _count++;
        }

        public void RemoveSolider(Soldier s)
        {
            soldiers.Remove(s);
            totalNum--;
        }

        public void Destroy()
        {
            _count = 0;
            // Walks backwards because hiding a soldier runs its OnHide, which can remove it from
            // this list through RemoveSolider.
            for (int i = soldiers.Count - 1; i >= 0; i--)
            {
                soldiers[i].EnterCity();
            }
            GameEntry.Event.Fire(this, DstroyArmyEventArgs.Create(fromCityId, toCityId, Camp));
            // After this, the army must not be updated or tested for collision, since its lists
            // are null.
            _collsionList = null;
            deathList1 = null;
            deathList2 = null;
            soldiers = null;
        }
    }
}
