/*
 * Base for stored documents; IDDocumento stays 0 until a save assigns it.
 */
namespace IPoint.Entities
{
    public abstract class Documento
    {
        public long IDDocumento { get; set; }
        public string SerieYNroInterno { get; set; }
    }
}
