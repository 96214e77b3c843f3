// Stand-in for SimpleJSON: src imports the namespace (Seq_EquipBox.cs) but uses nothing from it.
namespace SimpleJSON
{
    internal static class Placeholder { }
}
