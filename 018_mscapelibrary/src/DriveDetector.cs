namespace mscapelibrary
{
    /// <summary>
    /// Signature for handlers of removable drive events.
    /// </summary>
    public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);
}
