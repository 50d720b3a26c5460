/*
 * Sales invoice whose pending amount drops as its due-date rows are paid.
 */
using System.Collections.Generic;

namespace IPoint.Entities
{
    public class Factura : Documento
    {
        public decimal? ImportePendiente { get; set; }
        public List<FacturaVencimiento> Vencimientos { get; set; } = new List<FacturaVencimiento>();
    }
}
