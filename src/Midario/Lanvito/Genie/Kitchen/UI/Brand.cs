/*
 * Supplies Elsa Studio's branding values (product name, version, icon file and stylesheet) as
 * settable defaults.
 */
using Elsa.Studio.Contracts;

namespace Midario.Lanvito.Genie.Kitchen.UI;

internal class Brand : IBrandingService
{
    public string ProductName { get; set; } = "Kitchen";
    public string ProductVersion { get; set; } = "0.1";
    public string ProductIconUrl { get; set; } = "kitchen-logo.png";
    public string StyleSheet { get; set; } = "kitchen.css";
}
