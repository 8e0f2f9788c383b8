/*
 * FX references for feedback and states. Move, attack and use feedback, critical and global
 * level-up are constrained to finite FX. Exit point, artifact, and unit stunned, rooted and
 * mesmerized are constrained to infinite FX.
 */
using Common.ODX;
using Common.Protocol;

namespace Message.Ressource
{
	public class TConstFX : TSuper
	{
		[ODX]
		[ODXConstraintIsFXFinite(Tip="_")]
		public int FeedbackMove;

		[ODXConstraintIsFXFinite(Tip="_")]
		[ODX]
		public int FeedbackAttack;

		[ODXConstraintIsFXFinite(Tip="_")]
		[ODX]
		public int FeedbackUse;

		[ODXConstraintIsFXInfinite(Tip="_")]
		[ODX]
		public int ExitPoint;
		
		[ODXConstraintIsFXInfinite(Tip="_")]
		[ODX]
		public int Artifact;
		
		[ODXConstraintIsFXInfinite(Tip="_")]
		[ODX]
		public int UnitStunned;
		
		[ODXConstraintIsFXInfinite(Tip="_")]
		[ODX]
		public int UnitRooted;

		[ODX]
		[ODXConstraintIsFXInfinite(Tip="_")]
		public int UnitMesmerized;
		
		[ODX]
		[ODXConstraintIsFXFinite(Tip="_")]
		public int Critical;
		
		[ODXConstraintIsFXFinite(Tip="_")]
		[ODX]
		public int LevelUpGlobal;    // not more local
	} // TConstFX
}
