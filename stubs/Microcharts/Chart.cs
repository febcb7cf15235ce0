// Stand-in for Microcharts: a chart holds its entries and its scale; drawing them is the
// renderer's part, which the host does not have.
using System.Collections.Generic;
using SkiaSharp;

namespace Microcharts
{
    public enum PointMode
    {
        None
    }

    public enum LineMode
    {
        Straight
    }

    /// <summary>One value of a chart, with its label, the text shown for the value and colours.</summary>
    public class ChartEntry
    {
        public ChartEntry(float value)
        {
            Value = value;
        }

        public float Value { get; }

        public string Label { get; set; }

        public string ValueLabel { get; set; }

        public SKColor Color { get; set; }

        public SKColor TextColor { get; set; }
    }

    public abstract class Chart
    {
        public IEnumerable<ChartEntry> Entries { get; set; } = new List<ChartEntry>();

        public float LabelTextSize { get; set; }

        public float MinValue { get; set; }

        public float MaxValue { get; set; }
    }

    public abstract class PointChart : Chart
    {
        public float PointSize { get; set; }

        public PointMode PointMode { get; set; }
    }

    public class BarChart : PointChart
    {
    }

    public class LineChart : PointChart
    {
        public LineMode LineMode { get; set; }

        public float LineSize { get; set; }
    }

    public class DonutChart : Chart
    {
    }
}
