/*
 * Two arithmetic helpers that the debugger test script steps into; each call increments the calls
 * counter.
 */
namespace DebuggerTest
{
	public class Calculator
	{
		private int calls;
		public string Name = "Calculator";

		public int Add(int a, int b)
		{
			calls++;
			int sum = a + b;
			return sum;
		}

		public double Average(int sum, int count)
		{
			calls++;
			// The cast happens before the division, so the fraction is kept: 15 / 4 gives 3.75,
			// not 3. A count of 0 gives infinity, or NaN when sum is also 0, rather than an
			// exception.
			return (double)sum / count;
		}
	}
}
