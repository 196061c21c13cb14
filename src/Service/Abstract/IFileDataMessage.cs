/*
 * Contract pairing a file name with its data, both held as strings.
 */
namespace local_api.Service.Abstract;

public interface IFileDataMessage
{
    string fileName { get; set; }
    string fileData { get; set; }
}
