/*
 * Console script run under the IDE's debugger. It sums 1 to 5 through Calculator, printing each
 * step with a pause, then averages: total 15 over 5 steps gives 3.
 */
using System;

namespace DebuggerTest
{
	public class Program
	{
		static int stepCount = 0;
		static string greeting = "Hello from the debugger test";

		public static void Main(string[] args)
		{
			Console.WriteLine(greeting);
			// The IDE passes its startup folder as the only argument when Main takes one; with no
			// arguments the placeholder is printed.
			Console.WriteLine("Started in " + (args.Length > 0 ? args[0] : "(no folder)"));
			Calculator calculator = new Calculator();
			int total = 0;
			for (int i = 1; i <= 5; i++)
			{
				total = calculator.Add(total, i);
				stepCount++;
				Console.WriteLine("Step " + i + ": total = " + total);
				System.Threading.Thread.Sleep(300);
			}
			double average = calculator.Average(total, stepCount);
			Console.WriteLine("Average: " + average);
			Console.WriteLine("Done.");
		}
	}
}
