/*
 * Draws a code coverage chart in which the horizontal axis is time across all runs placed end to
 * end and the vertical axis is source lines. It first sizes the duration axis from the sum of each
 * run's latest time stamp. It then draws a horizontal grid line every fifth source line. Next it
 * walks runs, then contexts, then sources, and marks each traced line event at its time position.
 * Contexts are tagged when there is more than one run or named context. The time stamp filter does
 * not remove events; it only greys out events that fall after its range.
 */
using System.Linq;
using Eto.Drawing;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Execution.Profiling.Measures;
using Rhino.Runtime.Code.Execution.Profiling.Queries;
using Rhino.UI;
using RhinoCodeEditor.Extensions;

namespace RhinoCodeEditor.Profiler.Views
{
	internal class CodeCoverageQueryView : QueryGraph<CodeCoverageQuery>
	{
		private readonly QueryGraphDurationAxis _durationAxis =
			new QueryGraphDurationAxis(QueryGraphAxisDirection.Horizontal);
		
		public CodeCoverageQueryView(CodeCoverageQuery query)
			: base(Localization.LocalizeString("Code Coverage", 399), query)
		{
			Control.Height = 300;
			Axes.Add(_durationAxis);
		}

		protected override void DrawGraph(Graphics graphics)
		{
			var timeFilter = Filters.Get<TimeStampFilter>();
			// The time stamp filter is taken out of the result so every event is still drawn; it
			// is kept in timeFilter only for colouring.
			var result = Query.Result.Filter(Filters.Without<TimeStampFilter>());
			var timestamps = result.GetMeasure<TimeStampMeasure>();

			var runs = result.GetRange<RunMeasure, RunRange>();
			var totalDuration = TimeStamp.Zero;

			foreach (var runId in runs)
			{
				var runResult = result.Filter(new RunFilter(runId));
				var runRange = timestamps.ComputeRangeByContext(runResult);
				// Runs are summed end to end, so runs ending at 2s and 3s give a 5s axis.
				totalDuration += runRange.Max;
			}
			
			_durationAxis.Maximum = totalDuration;
			var endPosition = _durationAxis.GetValuePosition(totalDuration);
			
			DrawAxes(graphics);
			DrawCanvas(graphics);
			
			var gridColor = Theme.GridColor?.ToEtoColor() ?? SystemColors.DisabledText;
			var textColor = Theme.TextColor?.ToEtoColor() ?? SystemColors.ControlText;
			var nameColor = textColor.WithAlpha(0.1f);
			var lineColor = textColor.WithAlpha(0.3f);
			var nameFont = Theme.AxisFont?.ToEtoFont() ?? SystemFonts.Default();
			
			var lastTagBounds = RectangleF.Empty;
			
			foreach (var source in result.GetRange<SourceMeasure, SourceRange>())
			{
				var lineCount = source.Size.Height;
				// Each source spreads its lines over the full height, so the row height depends on
				// its own line count.
				var segmentSize = GetSegmentSizeV(lineCount, 2f);

				const int segmentPadding = 5;
				// Starting at 5 and stopping before lineCount, 12 lines gives grid lines at rows 5
				// and 10 only.
				for (var i = segmentPadding; i < lineCount; i += segmentPadding)
				{
					var y = Bounds.Top + i * segmentSize;
					graphics.DrawLine(gridColor, Bounds.Left, y, Bounds.Width, y);
				}
			}
			
			var timeOffset = TimeStamp.Zero;
			var multipleRuns = runs.Ids.Length > 1;

			foreach (var runId in runs)
			{
				var contexts = result.Filter(new RunFilter(runId))
					.GetRange<ContextMeasure, ContextRange>();
				// This also becomes true when a single run has more than one context with a known
				// identity.
				multipleRuns |= contexts.Ids.Where(id => id.Value != ContextIdentity.Unknown).Count() > 1;

				var runMaxTimeStamp = TimeStamp.Zero;

				foreach (var contextId in contexts)
				{
					var contextResult = result.Filter(new ContextFilter(contextId));
					// Shifting by timeOffset places this run after the end of the previous run.
					var contextRange = timestamps.ComputeRangeByContext(contextId) + timeOffset;

					if (contextRange.Max > runMaxTimeStamp)
					{
						runMaxTimeStamp = contextRange.Max;
					}
					
					foreach (var source in result.GetRange<SourceMeasure, SourceRange>())
					{
						var sourceResult = contextResult.Filter(new SourceFilter(source), TraceEventFilter.Line);
						var lineCount = source.Size.Height;
						var segmentSize = GetSegmentSizeV(lineCount, 2f);

						foreach (var contextEntry in sourceResult)
						{
							var lineNumber = contextEntry.GetValue<SourceLine>().Value;
							var lineTimeOffset = contextEntry.GetValue<TimeStamp>() + timeOffset;

							var valuePosition = _durationAxis.GetValuePosition(lineTimeOffset);
							var linePosition = Bounds.Top + (lineNumber - 1) * segmentSize;

							var color = Colors.Green;

							if (timeFilter != null && lineTimeOffset > timeFilter.Range.Max)
							{
								color = Colors.DarkGray;
							}
							
							// A faint band runs from the event to the right edge, and a solid
							// 2-pixel marker sits at the event itself.
							graphics.FillRectangle(color.WithAlpha(0.15f), valuePosition, linePosition, Bounds.Width - valuePosition, segmentSize);
							graphics.FillRectangle(color, valuePosition, linePosition, 2, segmentSize);
						}
					}

					var xMin = _durationAxis.GetValuePosition(contextRange.Min);
					var xMax = _durationAxis.GetValuePosition(contextRange.Max);
					var tagPosition = new PointF(xMin, Bounds.Top);

					// The Right > 0 check skips the first tag; a later tag that would overlap the
					// previous one is moved below it.
					if (lastTagBounds.Right > 0f && xMin < lastTagBounds.Right)
					{
						tagPosition = new PointF(xMin, lastTagBounds.Bottom);
					}

					if (multipleRuns && contextId.Value != ContextIdentity.Unknown)
					{
						graphics.DrawLine(lineColor, xMin, tagPosition.Y, xMin, Bounds.Height);
						lastTagBounds = DrawTag(graphics, nameFont, textColor, nameColor, contextId.Value.Name, tagPosition,
							xMax - xMin);	
					}
				}

				// runMaxTimeStamp already includes the old offset, so offsets build up across
				// runs.
				timeOffset = runMaxTimeStamp;
			}
			
			// The vertical line marks where the summed duration ends.
			graphics.DrawLine(lineColor, endPosition, Bounds.Top, endPosition, Bounds.Height);
			DrawFilters(graphics);
		}
	}
}
