/*
 * Payment line against a whole document named by IDDocumentoPago, which may be an invoice, a
 * purchase invoice or a receipt.
 */
using System;

namespace IPoint.Entities
{
    public class ReciboDocumentoPago : ObjectWithChangeTracker
    {
        public long IDDocumentoPago { get; set; }
        public decimal MontoPago { get; set; }
        public decimal ImporteDescuento { get; set; }
        public DateTime FechaCreacion { get; set; }
    }
}
