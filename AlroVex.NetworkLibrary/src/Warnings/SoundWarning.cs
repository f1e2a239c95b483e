
/*
 * Warning subclass that adds a sound file name, empty by default.
 */
namespace AlroVex.NetworkLibrary.Warnings{
  public class SoundWarning : BaseWarning{
    public SoundWarning():base() {
      this.SoundFileName = "";
    }
    public string         SoundFileName   { get; set; }
  }
}
