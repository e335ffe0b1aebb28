/*
 * Waits out the agent's cooldown, then chooses the next state. OnUpdate adds frame time to
 * accumTime. Once that reaches Cooldown in seconds, it calls DoNextStep and resets the timer.
 * DoNextStep uses the configured Type when it lies between AT_ATTACK and AT_MANIAC, and otherwise
 * draws one at random.
 */
using System;

using GameFramework.Fsm;

using UnityEngine;

namespace PrivoNix
{
    public class IdleState : FsmState<AIAgent>
    {
        float accumTime;

        protected override void OnInit(IFsm<AIAgent> fsm)
        {

        }

        protected override void OnEnter(IFsm<AIAgent> fsm)
        {

        }

        protected override void OnUpdate(IFsm<AIAgent> fsm, float elapseSeconds, float realElapseSeconds)
        {
            accumTime += elapseSeconds;
            if (accumTime >= fsm.Owner.GetData().Cooldown)
            {
                DoNextStep(fsm);
                // The timer is reset after the change request, so the next visit to this state
                // waits a full cooldown again.
                accumTime = 0f;
            }
        }

        private void DoNextStep(IFsm<AIAgent> fsm)
        {
            Action<int> changeToType = (type) =>
            {
                // A value that matches no case changes nothing, and the timer simply restarts for
                // another cooldown.
                switch (type)
                {
                    case (int)AIType.AT_ATTACK:
                        ChangeState<AttackState>(fsm);
                        break;
                    case (int)AIType.AT_DEFENSE:
                        ChangeState<DefenseState>(fsm);
                        break;
                    case (int)AIType.AT_MANIAC:
                        ChangeState<ManiaState>(fsm);
                        break;
                }
            };

            var data = fsm.Owner.GetData();
            if (data.Type >= (int)AIType.AT_ATTACK && data.Type <= (int)AIType.AT_MANIAC)
            {
                changeToType(data.Type);
                return;
            }

            // The int overload of Random.Range excludes its maximum, so the +1 lets AT_MANIAC be
            // drawn.
            int randomType = UnityEngine.Random.Range((int)AIType.AT_ATTACK, (int)AIType.AT_MANIAC + 1);
            changeToType(randomType);
        }
        protected override void OnLeave(IFsm<AIAgent> fsm, bool isShutdown)
        {

        }

    }

}
