/*
 * Purchase invoice. When ImportePendiente is null, payments are expected to count down from
 * TotalFinalIVAIncl; for example, 121 minus 21 leaves 100.
 */
using System.Collections.Generic;

namespace IPoint.Entities
{
    public class FacturaCompra : Documento
    {
        public decimal? ImportePendiente { get; set; }
        public decimal TotalFinalIVAIncl { get; set; }
        public TipoDocumento TipoDocumento { get; set; }
        public List<FacturaVencimiento> Vencimientos { get; set; } = new List<FacturaVencimiento>();
    }
}
