/// <summary>
/// Receives the outcome of one backend request made through IBackendHandler.
/// </summary>
public delegate void BackendCallback(BackendResult result);
