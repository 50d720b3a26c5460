/*
 * Receipt whose DocumentosPagos pay whole documents and whose VencimientosPagos pay single due
 * dates. MontoPendienteAsignar is the balance that other receipts can draw on.
 */
using System.Collections.Generic;

namespace IPoint.Entities
{
    public class Recibo : Documento
    {
        public long IDSucursal { get; set; }
        public decimal MontoPendienteAsignar { get; set; }
        public List<ReciboDocumentoPago> DocumentosPagos { get; set; } = new List<ReciboDocumentoPago>();
        public List<ReciboVencimientoPago> VencimientosPagos { get; set; } = new List<ReciboVencimientoPago>();
    }
}
