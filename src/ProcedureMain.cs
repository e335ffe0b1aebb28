/*
 * Runs the game while this procedure is current: entering creates and starts a new Game, each
 * procedure update passes both elapsed times to it, and leaving shuts it down. The Game is rebuilt
 * on every entry, and GetGame, which Launcher reads, returns null before the first entry.
 */
using ProcedureOwner = GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager>;
using GameFramework.Procedure;

namespace PrivoNix
{
    /// <summary>
    /// The game's procedure after preload: it owns the Game for as long as it runs.
    /// </summary>
    public class ProcedureMain : ProcedureBase
    {
        private Game m_Game;

        public Game GetGame()
        {
            return m_Game;
        }

        protected override void OnEnter(ProcedureOwner procedureOwner)
        {
            base.OnEnter(procedureOwner);
            m_Game = new Game();
            m_Game.Start();
        }

        protected override void OnUpdate(ProcedureOwner procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            m_Game.Update(elapseSeconds, realElapseSeconds);
        }

        protected override void OnLeave(ProcedureOwner procedureOwner, bool isShutdown)
        {
            m_Game.Shutdown();
            base.OnLeave(procedureOwner, isShutdown);
        }
    }
}
