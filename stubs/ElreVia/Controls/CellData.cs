// Stand-in for the host's tree table cells: the value the device editor hands a rule for an edited
// cell, a ranged number typed as text or one entry of a fixed choice list.
namespace _3S.ElreVia.Controls.Controls
{
    public class Range32CellTreeTableViewCellData
    {
        public Range32CellTreeTableViewCellData(string value) { Value = value; }
        public string Value { get; }
        public override string ToString() { return Value; }
    }

    public interface IFixedChoiceData
    {
        string Value { get; }
    }

    public class FixedChoiceData : IFixedChoiceData
    {
        public FixedChoiceData(string value, string text = null) { Value = value; Text = text ?? value; }
        public string Value { get; }
        public string Text { get; }
        public override string ToString() { return Value; }
    }
}
