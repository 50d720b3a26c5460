/*
 * Payment line against one due date of the document IDFacturaTEMP. Sales use IDVencimiento and
 * purchases use IDVencimientoCompra. IDSucursalEmision is expected to end up as the receipt's
 * IDSucursal.
 */
using System;

namespace IPoint.Entities
{
    public class ReciboVencimientoPago : ObjectWithChangeTracker
    {
        public long IDFacturaTEMP { get; set; }
        public long IDVencimiento { get; set; }
        public long IDVencimientoCompra { get; set; }
        public long IDSucursalEmision { get; set; }
        public decimal MontoPago { get; set; }
        public decimal ImporteDescuento { get; set; }
        public DateTime FechaCreacion { get; set; }
    }
}
