/*
 * Sorts the same random values three ways at once, each on its own thread, by running methods of
 * an embedded VB script through ScriptRun. On load the lists and panels are registered with the
 * script by name. The script then swaps entries in place and draws each swap on its panel, while
 * Paint redraws a whole list from the same data. A click refills the lists, sets a count of
 * running threads and starts a timer; the timer re-enables the button once every thread has
 * lowered the count to zero.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using VelneNo.Scripter;
using System.Threading;

namespace VelneNo.Demo.Scripter.ThreadDemo
{
	/// <summary>
	/// Summary description for ThreadDemo.
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel pnBubbleSort;
		private System.Windows.Forms.Label laBubbleSort;
		private System.Windows.Forms.Label laSelectionSort;
		private System.Windows.Forms.Label laQuickSort;
		private System.Windows.Forms.Panel pnSelectionSort;
		private System.Windows.Forms.Panel pnQuickSort;
		private System.Windows.Forms.Button btStartSorting;
		private int Step = 3;
		/// <summary>
		/// A Windows Forms timer ticks on the UI thread, so DoTick may touch the button directly;
		/// it runs only from a click until all sorts are done.
		/// </summary>
		private System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
		private VelneNo.Scripter.ScriptRun srRun;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Each list holds int line lengths in pixels, one per row; its sort thread rewrites it in
		/// place while its panel's Paint handler reads it.
		/// </summary>
		private ArrayList bubbleArray = null;
		private ArrayList selArray = null;
		private ArrayList quickArray = null;
	/// <summary>
	/// Sort threads still running: set to 3 on the UI thread before they start and lowered by each
	/// of them through Interlocked.
	/// </summary>
	private int ThreadsInRun = 0;

		public frmMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.pnBubbleSort = new System.Windows.Forms.Panel();
			this.laBubbleSort = new System.Windows.Forms.Label();
			this.laSelectionSort = new System.Windows.Forms.Label();
			this.laQuickSort = new System.Windows.Forms.Label();
			this.pnSelectionSort = new System.Windows.Forms.Panel();
			this.pnQuickSort = new System.Windows.Forms.Panel();
			this.btStartSorting = new System.Windows.Forms.Button();
			this.srRun = new VelneNo.Scripter.ScriptRun(this.components);
			this.SuspendLayout();
			// 
			// pnBubbleSort
			// 
			this.pnBubbleSort.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnBubbleSort.Location = new System.Drawing.Point(16, 48);
			this.pnBubbleSort.Name = "pnBubbleSort";
			this.pnBubbleSort.Size = new System.Drawing.Size(160, 264);
			this.pnBubbleSort.TabIndex = 0;
			this.pnBubbleSort.Paint += new System.Windows.Forms.PaintEventHandler(this.pnBubbleSort_Paint);
			// 
			// laBubbleSort
			// 
			this.laBubbleSort.AutoSize = true;
			this.laBubbleSort.Location = new System.Drawing.Point(16, 16);
			this.laBubbleSort.Name = "laBubbleSort";
			this.laBubbleSort.Size = new System.Drawing.Size(63, 16);
			this.laBubbleSort.TabIndex = 1;
			this.laBubbleSort.Text = "Bubble Sort";
			// 
			// laSelectionSort
			// 
			this.laSelectionSort.AutoSize = true;
			this.laSelectionSort.Location = new System.Drawing.Point(200, 16);
			this.laSelectionSort.Name = "laSelectionSort";
			this.laSelectionSort.Size = new System.Drawing.Size(75, 16);
			this.laSelectionSort.TabIndex = 2;
			this.laSelectionSort.Text = "Selection Sort";
			// 
			// laQuickSort
			// 
			this.laQuickSort.AutoSize = true;
			this.laQuickSort.Location = new System.Drawing.Point(384, 16);
			this.laQuickSort.Name = "laQuickSort";
			this.laQuickSort.Size = new System.Drawing.Size(57, 16);
			this.laQuickSort.TabIndex = 3;
			this.laQuickSort.Text = "Quick Sort";
			// 
			// pnSelectionSort
			// 
			this.pnSelectionSort.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnSelectionSort.Location = new System.Drawing.Point(200, 48);
			this.pnSelectionSort.Name = "pnSelectionSort";
			this.pnSelectionSort.Size = new System.Drawing.Size(160, 264);
			this.pnSelectionSort.TabIndex = 4;
			this.pnSelectionSort.Paint += new System.Windows.Forms.PaintEventHandler(this.pnSelectionSort_Paint);
			// 
			// pnQuickSort
			// 
			this.pnQuickSort.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnQuickSort.Location = new System.Drawing.Point(384, 48);
			this.pnQuickSort.Name = "pnQuickSort";
			this.pnQuickSort.Size = new System.Drawing.Size(160, 264);
			this.pnQuickSort.TabIndex = 5;
			this.pnQuickSort.Paint += new System.Windows.Forms.PaintEventHandler(this.pnQuickSort_Paint);
			// 
			// btStartSorting
			// 
			this.btStartSorting.Location = new System.Drawing.Point(472, 320);
			this.btStartSorting.Name = "btStartSorting";
			this.btStartSorting.TabIndex = 6;
			this.btStartSorting.Text = "Start Sorting";
			this.btStartSorting.Click += new System.EventHandler(this.btStartSorting_Click);
			// 
			// srRun
			// 
			this.srRun.FileName = "";
			this.srRun.Language = VelneNo.Scripter.ScriptLanguage.VB;
			this.srRun.LCID = 2048;
			this.srRun.ModalRun = false;
			this.srRun.Module = null;
			this.srRun.ModuleOwner = null;
			this.srRun.ScriptLines = new string[] {
				"Imports System",
				"Imports System.Drawing",
				"Imports System.Windows.Forms",
				"",
				"Public Module Script",
				"",
				"Private Sub PaintLine(graph as Graphics, brush as Brush, Y as Integer, len as Inte" +
					"ger)",
				"    Dim linePen as Pen = new Pen(brush, 1)",
				"    graph.DrawLine(linePen, new Point(0, Y), new Point(len, Y))",
				"    linePen.Dispose()",
				"End Sub",
				"",
				"Private Sub VisualSwap(graph as Graphics, Y1 as Integer, Y2 as Integer, len1 a" +
					"s Integer, len2 as Integer)",
				"    PaintLine(graph, SystemBrushes.Control, Y1, len1)",
				"    PaintLine(graph, SystemBrushes.Control, Y2, len2)",
				"    PaintLine(graph, Brushes.Red, Y1, len2)",
				"    PaintLine(graph, Brushes.Red, Y2, len1)",
				"End Sub",
				"\t\t",
				"Public Sub BubbleSort",
				"    Dim temp As Integer = 0",
				"    Dim MyStep As Integer = 3",
				"    Dim YPos1 as Integer = 0",
				"    Dim YPos2 as Integer = 0",
				"    Dim len1 as Integer = 0",
				"    Dim len2 as Integer = 0",
				"    Dim graph as Graphics = pnBubbleSort.CreateGraphics()",
				"    For i As Integer = bubbleArray.Count - 1 To 0 Step -1",
				"        For j As Integer = 0 To bubbleArray.Count - 2",
				"            If CInt(bubbleArray(j)) > CInt(bubbleArray(j + 1)) Then",
				"                YPos1 = MyStep * (j + 1)",
				"\tYPos2 = MyStep * (j + 2)",
				"\tlen1 = CInt(bubbleArray(j))",
				"\tlen2 = CInt(bubbleArray(j + 1))",
				"\ttemp = CInt(bubbleArray(j))",
				"\tbubbleArray(j) = bubbleArray(j + 1)",
				"\tbubbleArray(j + 1) = temp",
				"\tVisualSwap(graph, YPos1, YPos2, len1, len2)",
				"            End If",
				"        Next",
				"   Next",
				"  graph.Dispose()",
				"End Sub",
				"",
				"Public Sub SelectionSort",
				"    Dim temp As Integer = 0",
				"    Dim MyStep As Integer = 3",
				"    Dim YPos1 as Integer = 0",
				"    Dim YPos2 as Integer = 0",
				"    Dim len1 as Integer = 0",
				"    Dim len2 as Integer = 0",
				"    Dim graph as Graphics = pnSelectionSort.CreateGraphics()",
				"    For i As Integer = 0 To selArray.Count - 1",
				"        For j As Integer = selArray.Count - 1 To i Step -1",
				"            If CInt(selArray(i)) > CInt(selArray(j)) Then",
				"                YPos1 = MyStep * (i + 1)",
				"\tYPos2 = MyStep * (j + 1)",
				"\tlen1 = CInt(selArray(i))",
				"\tlen2 = CInt(selArray(j))",
				"\ttemp = CInt(selArray(i))",
				"\tselArray(i) = selArray(j)",
				"\tselArray(j) = temp",
				"                VisualSwap(graph, YPos1, YPos2, len1, len2)",
				"            End If",
				"        Next",
				"    Next",
				"  graph.Dispose()",
				"End Sub",
				"",
				"Public Sub DoQuickSort(graph as Graphics, ByVal iLo As Integer, ByVal iHi As Integ" +
					"er)",
				"    Dim temp As Integer = 0",
				"    Dim MyStep As Integer = 3",
				"    Dim lo As Integer = iLo",
				"    Dim hi As Integer = iHi",
				"",
				"    Dim YPos1 as Integer = 0",
				"    Dim YPos2 as Integer = 0",
				"    Dim len1 as Integer = 0",
				"    Dim len2 as Integer = 0",
				"",
				"    Dim mid As Integer = CInt(quickArray(CInt((lo + hi) / 2)))",
				"    Do",
				"        While CInt(quickArray(lo)) < mid",
				"            lo = lo + 1",
				"        End While",
				"        While CInt(quickArray(hi)) > mid",
				"            hi = hi - 1",
				"        End While",
				"        If lo <= hi Then",
				"            YPos1 = MyStep * (lo + 1)",
				"            YPos2 = MyStep * (hi + 1)",
				"            len1 = CInt(quickArray(lo))",
				"            len2 = CInt(quickArray(hi))",
				"            temp = CInt(quickArray(lo))",
				"            quickArray(lo) = quickArray(hi)",
				"            quickArray(hi) = temp",
				"            lo = lo + 1",
				"            hi = hi - 1",
				"            VisualSwap(graph, YPos1, YPos2, len1, len2)",
				"        End If",
				"    Loop Until lo > hi",
				"    If hi > iLo Then",
				"        DoQuickSort(graph, iLo, hi)",
				"    End If",
				"    If lo < ihi Then",
				"        DoQuickSort(graph, lo, ihi)",
				"    End If",
				"End Sub",
				"",
				"Public Sub QuickSort",
				"    Dim graph as Graphics = pnQuickSort.CreateGraphics()",
				"    DoQuickSort(graph, 0, quickArray.Count - 1)",
				"    graph.Dispose()",
				"End Sub",
				"",
				"End Module"};
			this.srRun.ScriptName = "";
			this.srRun.ScriptText = @"Imports System
Imports System.Drawing
Imports System.Windows.Forms

Public Module Script

Private Sub PaintLine(graph as Graphics, brush as Brush, Y as Integer, len as Integer)
    Dim linePen as Pen = new Pen(brush, 1)
    graph.DrawLine(linePen, new Point(0, Y), new Point(len, Y))
    linePen.Dispose()
End Sub

Private Sub VisualSwap(graph as Graphics, Y1 as Integer, Y2 as Integer, len1 as Integer, len2 as Integer)
    PaintLine(graph, SystemBrushes.Control, Y1, len1)
    PaintLine(graph, SystemBrushes.Control, Y2, len2)
    PaintLine(graph, Brushes.Red, Y1, len2)
    PaintLine(graph, Brushes.Red, Y2, len1)
End Sub
		
Public Sub BubbleSort
    Dim temp As Integer = 0
    Dim MyStep As Integer = 3
    Dim YPos1 as Integer = 0
    Dim YPos2 as Integer = 0
    Dim len1 as Integer = 0
    Dim len2 as Integer = 0
    Dim graph as Graphics = pnBubbleSort.CreateGraphics()
    For i As Integer = bubbleArray.Count - 1 To 0 Step -1
        For j As Integer = 0 To bubbleArray.Count - 2
            If CInt(bubbleArray(j)) > CInt(bubbleArray(j + 1)) Then
                YPos1 = MyStep * (j + 1)
	YPos2 = MyStep * (j + 2)
	len1 = CInt(bubbleArray(j))
	len2 = CInt(bubbleArray(j + 1))
	temp = CInt(bubbleArray(j))
	bubbleArray(j) = bubbleArray(j + 1)
	bubbleArray(j + 1) = temp
	VisualSwap(graph, YPos1, YPos2, len1, len2)
            End If
        Next
   Next
  graph.Dispose()
End Sub

Public Sub SelectionSort
    Dim temp As Integer = 0
    Dim MyStep As Integer = 3
    Dim YPos1 as Integer = 0
    Dim YPos2 as Integer = 0
    Dim len1 as Integer = 0
    Dim len2 as Integer = 0
    Dim graph as Graphics = pnSelectionSort.CreateGraphics()
    For i As Integer = 0 To selArray.Count - 1
        For j As Integer = selArray.Count - 1 To i Step -1
            If CInt(selArray(i)) > CInt(selArray(j)) Then
                YPos1 = MyStep * (i + 1)
	YPos2 = MyStep * (j + 1)
	len1 = CInt(selArray(i))
	len2 = CInt(selArray(j))
	temp = CInt(selArray(i))
	selArray(i) = selArray(j)
	selArray(j) = temp
                VisualSwap(graph, YPos1, YPos2, len1, len2)
            End If
        Next
    Next
  graph.Dispose()
End Sub

Public Sub DoQuickSort(graph as Graphics, ByVal iLo As Integer, ByVal iHi As Integer)
    Dim temp As Integer = 0
    Dim MyStep As Integer = 3
    Dim lo As Integer = iLo
    Dim hi As Integer = iHi

    Dim YPos1 as Integer = 0
    Dim YPos2 as Integer = 0
    Dim len1 as Integer = 0
    Dim len2 as Integer = 0

    Dim mid As Integer = CInt(quickArray(CInt((lo + hi) / 2)))
    Do
        While CInt(quickArray(lo)) < mid
            lo = lo + 1
        End While
        While CInt(quickArray(hi)) > mid
            hi = hi - 1
        End While
        If lo <= hi Then
            YPos1 = MyStep * (lo + 1)
            YPos2 = MyStep * (hi + 1)
            len1 = CInt(quickArray(lo))
            len2 = CInt(quickArray(hi))
            temp = CInt(quickArray(lo))
            quickArray(lo) = quickArray(hi)
            quickArray(hi) = temp
            lo = lo + 1
            hi = hi - 1
            VisualSwap(graph, YPos1, YPos2, len1, len2)
        End If
    Loop Until lo > hi
    If hi > iLo Then
        DoQuickSort(graph, iLo, hi)
    End If
    If lo < ihi Then
        DoQuickSort(graph, lo, ihi)
    End If
End Sub

Public Sub QuickSort
    Dim graph as Graphics = pnQuickSort.CreateGraphics()
    DoQuickSort(graph, 0, quickArray.Count - 1)
    graph.Dispose()
End Sub

End Module";
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(568, 366);
			this.Controls.Add(this.btStartSorting);
			this.Controls.Add(this.pnQuickSort);
			this.Controls.Add(this.pnSelectionSort);
			this.Controls.Add(this.laQuickSort);
			this.Controls.Add(this.laSelectionSort);
			this.Controls.Add(this.laBubbleSort);
			this.Controls.Add(this.pnBubbleSort);
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Thread Sorting Demo";
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new frmMain());
		}

		private void pnBubbleSort_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			PaintArray(e.Graphics, bubbleArray);
		}

		private void pnSelectionSort_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			PaintArray(e.Graphics, selArray);
		}

		private void pnQuickSort_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			PaintArray(e.Graphics, quickArray);
		}

		/// <summary>
		/// Draws each int entry as a red line from x = 0 to its value; rows start at Step and are
		/// Step apart, and a non-int entry leaves its row blank but still takes its space.
		/// </summary>
		private void PaintArray(Graphics graph, ArrayList array)
		{
			Pen drawpen = new Pen(Brushes.Red, 1);
			int YPos = 0;
			int len = 0;
			for(int i = 0; i < array.Count; i++)
			{
				// Row i is drawn at Step * (i + 1), which matches the script's MyStep * (j + 1),
				// so Step must stay equal to MyStep.
				YPos += Step;
				if (array[i] is int)
				{
					len = (int)array[i];
					graph.DrawLine(drawpen, 0, YPos, len, YPos);
				}
			}
			drawpen.Dispose();
		}

		private void RandomizeArrays()
		{
			// The lists are cleared rather than replaced because the script keeps the instances
			// registered in frmMain_Load.
			bubbleArray.Clear();
			selArray.Clear();
			quickArray.Clear();
			Random rnd = new Random();
			// One line per Step pixels of the client area inside the border, minus one to stay
			// inside the panel: 260 / 3 - 1 = 85 lines, with the last at Y = 255.
			int lines = pnBubbleSort.ClientSize.Height / Step - 1;
			int width = pnBubbleSort.ClientSize.Width;
			for (int i = 0; i < lines; i++)
				bubbleArray.Add(rnd.Next(width));
			// All three sorts get the same random values.
			selArray.AddRange(bubbleArray);
			quickArray.AddRange(bubbleArray);
			// Invalidate(true) also invalidates the child panels, so their Paint handlers show the
			// new values at once.
			Invalidate(true);
		}

		private void frmMain_Load(object sender, System.EventArgs e)
		{
			// The script reaches these lists and panels only by the names registered below, so
			// each name must match the script text exactly.
			bubbleArray = new ArrayList();
			selArray = new ArrayList();
			quickArray = new ArrayList();

			//connect our arrays & panels to the script
			srRun.ScriptItems.AddItem("bubbleArray", bubbleArray);
			srRun.ScriptItems.AddItem("pnBubbleSort", pnBubbleSort);
			srRun.ScriptItems.AddItem("selArray", selArray);
			srRun.ScriptItems.AddItem("pnSelectionSort", pnSelectionSort);
			srRun.ScriptItems.AddItem("quickArray", quickArray);
			srRun.ScriptItems.AddItem("pnQuickSort", pnQuickSort);

			RandomizeArrays();
			t.Interval = 100;
			t.Tick += new EventHandler(DoTick);
		}

	/// <summary>
	/// Runs on the UI thread every 100 ms and re-enables the button once all sorts have finished.
	/// </summary>
	private void DoTick(object sender, EventArgs e)
	{
		if (ThreadsInRun == 0)
		{
			btStartSorting.Enabled = true;
			t.Stop();
		}
	}

		private void btStartSorting_Click(object sender, EventArgs e)
		{
			btStartSorting.Enabled = false;
		// Set to the number of sort threads before any of them starts, so the timer cannot see
		// zero too early.
		ThreadsInRun = 3;
			RandomizeArrays();
		t.Start();
			Thread bubble = new Thread(new ThreadStart(BubbleSort));
			bubble.SetApartmentState(ApartmentState.MTA);
			Thread sel = new Thread(new ThreadStart(SelectionSort));
			sel.SetApartmentState(ApartmentState.MTA);
			Thread quick = new Thread(new ThreadStart(QuickSort));
			quick.SetApartmentState(ApartmentState.MTA);
			bubble.Start();
			sel.Start();
			quick.Start();
			btStartSorting.Enabled = false;
		}

		/// <summary>
		/// Runs on its own thread; EnsureEnabled is called only after RunMethod returns, so the
		/// count drops once the script method has finished.
		/// </summary>
		private void BubbleSort()
		{
			srRun.RunMethod("BubbleSort");
		EnsureEnabled();
		}
		
		public void SelectionSort()
		{
			srRun.RunMethod("SelectionSort");
			EnsureEnabled();
		}
		
		public void QuickSort()
		{
			srRun.RunMethod("QuickSort");
			EnsureEnabled();
		}

	private void EnsureEnabled()
	{
		// Each of the three sort threads decrements this counter when it finishes, so the change
		// must be atomic for the count to reliably reach zero.
		Interlocked.Decrement(ref ThreadsInRun);
	}
	}
}
