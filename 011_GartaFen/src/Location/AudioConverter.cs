namespace GartaFen.Location {

  /// <summary>
  /// Creates the dropdown box of available audios in a speaker
  /// </summary>
  public class AudioConverter  : System.ComponentModel.StringConverter {
    /// <summary>
    /// Returns that this has standard vales
    /// </summary>
    public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context) {
      return true;
    }
    /// <summary>
    /// Returns that only the standard values are allowed
    /// </summary>
    public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context) {
      // Exclusive values turn the property grid field into a drop-down that rejects typed names.
      return true;
    }

    /// <summary>
    /// Gets the object used to create the drop down box of audio paths
    /// </summary>
    /// <param name="context">The current context (used to get the mediascape)</param>
    /// <returns>The dropdown box object</returns>
    public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context){
      System.Collections.ArrayList items = new System.Collections.ArrayList();

      // This entry always comes first, so the list is never empty even without a mediascape.
      items.Add("(none)");
      Core.Mediascape mediascape = Core.MediascapeManager.Mediascape;
      if(mediascape != null){
        // Names come from the loaded mediascape each time the drop-down opens, so newly added
        // audios appear without refreshing.
        Core.Interfaces.IScriptObject[] oscia = mediascape.GetScriptObjectsOfType("GartaFen.Media.Audio");
        foreach(Core.Interfaces.IScriptObject item in oscia)
          items.Add(item.Name);     
      }

      return new System.ComponentModel.TypeConverter.StandardValuesCollection(items);      
    }
  }

}
