/*
 * Shows the total profiled time as large bold text centred in a short graph. The total is the sum
 * of each run's latest time stamp, so the runs are treated as if laid end to end. This total also
 * sets the maximum of the duration axis.
 */
using Eto.Drawing;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Execution.Profiling.Measures;
using Rhino.Runtime.Code.Execution.Profiling.Queries;
using Rhino.UI;
using RhinoCodeEditor.Extensions;

namespace RhinoCodeEditor.Profiler.Views
{
	internal class CodeDurationQueryView : QueryGraph<CodeDurationQuery>
	{
		private readonly QueryGraphDurationAxis _durationAxis =
			new QueryGraphDurationAxis(QueryGraphAxisDirection.Horizontal);
		
		public CodeDurationQueryView(CodeDurationQuery query)
			: base(Localization.LocalizeString("Duration", 400), query)
		{
			Axes.Add(_durationAxis);
			Control.Height = 84;
		}

		protected override void DrawGraph(Graphics graphics)
		{
			// The time stamp filter is dropped so the total covers whole runs, not just the
			// selected time range.
			var result = Query.Result.Filter(Filters.Without<TimeStampFilter>());
			var timestamps = result.GetMeasure<TimeStampMeasure>();

			var runs = result.GetRange<RunMeasure, RunRange>();
			var totalDuration = TimeStamp.Zero;
			
			foreach (var runId in runs)
			{
				var runResult = result.Filter(new RunFilter(runId));
				var runRange = timestamps.ComputeRangeByContext(runResult);
				totalDuration += runRange.Max;
			}
			
			_durationAxis.Maximum = totalDuration;
			
			DrawAxes(graphics);
			DrawCanvas(graphics);

			var durationText = totalDuration.Value.Format();
			
			// The font is disposed after drawing, and its measured size is used to centre the text
			// in Bounds.
			using (var font = SystemFonts.Default(28f).WithStyle(FontStyle.Bold))
			{
				var measurement = graphics.MeasureString(font, durationText);
				var position = Bounds.AtCenter(measurement);
				
				graphics.DrawText(font, SystemColors.ControlText, position, durationText);	
			}
			
			DrawFilters(graphics);
		}
	}
}
