/*
 * Document type, keyed by ID by convention, that carries the EsContado flag.
 */
namespace IPoint.Entities
{
    public class TipoDocumento
    {
        public long ID { get; set; }
        public bool EsContado { get; set; }
    }
}
