/*
 * Supplies the base directory that the ToFullPath extensions combine with relative media file
 * paths.
 */
namespace LorreTra.ClientModel.Interfaces
{
	public interface IMediaUploaderPath
	{
		string BasePath { get; }
	}
}
