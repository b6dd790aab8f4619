namespace Bravilio.Mvvm.Domain;

/// <summary>
/// Delegate status update for the application state defined at the moment, perform a ui or gui update
/// </summary>
/// <param name="fileName">The name of the file on the reader being updated</param>
/// <param name="numberOfCommands">The number of commands sent to the reader for updating</param>
/// <param name="progress">A reference of the internal type <see cref="ModelFileDownloadReaderOperation.UpdateStatusProgress"/> that can help produce a gui effect if developer wants.</param>
public delegate void StatusUpdateSpecialDownload (string fileName, int numberOfCommands, ref ModelFileDownloadReaderOperation.UpdateStatusProgress progress);
