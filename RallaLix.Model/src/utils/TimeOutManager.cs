/*
 * Counts IsReady calls and returns true each time step has reached range, then restarts counting
 * from zero; Reset goes back to the starting step.
 */
namespace RallaLix.Model.utils
{
	public class TimeOutManager
	{
		protected int range;

		protected int step;

		protected int startstep;

		protected TimeOutManager() { }
			
		public TimeOutManager(int range, int startstep)
		{
			this.range = range;
			this.step = this.startstep = startstep;
		}

		
		public virtual bool IsReady()
		{
			// With range 3 and startstep 0, calls return false, false, false, true and then
			// repeat.
			if (step != range)
			{
				step++;
				return false;
			}
			this.step = 0;
			return true;
		}

		public virtual void Reset()
		{
			step = startstep;
		}

	}

}
