/*
 * Maps an InputFileType to the matching OutputStructure subclass, whose constructor parses the
 * serialized text at once. It then copies the timeout onto the new structure and returns it as an
 * IFileStructure.
 */
namespace Fiskal
{
    static class FileStructureFactory
    {
        internal static IFileStructure Create(InputFileType ift, string serializedstructure, string cn, long timeout)
        {
            OutputStructure structure = null;

            switch (ift)
            {
                case InputFileType.PoslovniProstor:
                    structure = new PoslovniProstorStructure(serializedstructure, cn);
                    break;

                case InputFileType.Racun:
                    structure = new RacunStructure(serializedstructure, cn);
                    break;

                case InputFileType.Echo:
                    structure = new EchoStructure(serializedstructure, cn);
                    break;
            }

            // The timeout is assigned after construction, so it is not yet set while the
            // constructors parse the input.
            structure.Timeout = timeout;
            return structure;
        }
    }
}
