/*
 * Base warning with a public name defaulting to "Warning" and a private kind set at construction.
 */
using AlroVex.NetworkLibrary;

namespace AlroVex.NetworkLibrary.Warnings{
	public class BaseWarning{
    public BaseWarning() {
      this.Name     = "Warning";
      this.Kind     = WarningKind.Dead;
    }
    public string         Name         { get; set; }

    WarningKind Kind { get; set; }
    public void ProcessWarning() {
    }
  }
}
