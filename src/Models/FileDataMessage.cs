/*
 * Implements IFileDataMessage as a file name plus its data held as a string, both set only through
 * the constructor.
 */
using local_api.Service.Abstract;

namespace local_api.Models;

public class FileDataMessage : IFileDataMessage
{
    public string fileName { get; set; }
    public string fileData { get; set; }

    public FileDataMessage(string fileName, string fileData)
    {
        this.fileData = fileData;
        this.fileName = fileName;
    }
}
