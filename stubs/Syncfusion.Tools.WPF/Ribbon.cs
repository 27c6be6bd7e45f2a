/*
 * Stand-in for the Syncfusion WPF ribbon: a plain tab control whose tabs hold ordinary WPF
 * content, with the BackStageButton that FileClouder's ribbon hides.
 */
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls;

public class Ribbon : TabControl
{
    public Button BackStageButton { get; } = new() { Content = "Backstage" };
}
