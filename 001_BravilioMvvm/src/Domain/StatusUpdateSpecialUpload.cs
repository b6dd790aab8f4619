namespace Bravilio.Mvvm.Domain;

/// <summary>
/// Delegate status update for an image upload from the reader, the upload counterpart of <see cref="StatusUpdateSpecialDownload"/>.
/// </summary>
/// <param name="currentStatus">The status message shown to the user</param>
/// <param name="numberOfSteps">The total number of steps of the upload</param>
/// <param name="progress">The progress of the upload, see <see cref="ModelImageUploadOperation.UpdateStatusProgress"/>.</param>
public delegate void StatusUpdateSpecialUpload (string currentStatus, int numberOfSteps, ref ModelImageUploadOperation.UpdateStatusProgress progress);
