/// <summary>
/// Handler that receives a sender and an array of string arguments.
/// </summary>
public delegate void ProcessParametersEventHandler(object sender, string[] args);
