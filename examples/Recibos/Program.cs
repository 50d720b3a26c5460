/*
 * Seeds a SQLite file in the temp folder with two sales invoices, a receipt that still has an
 * unassigned balance, and a purchase invoice. It then saves a sales receipt and a purchase
 * receipt, tries an over-payment that is rejected, and prints the resulting balances. The receipts
 * reference the seeded rows by the IDs that the first SaveChanges fills in, so seeding must run
 * before they are built.
 */
using System;
using System.IO;
using System.Linq;
using IPoint.Common.BL;
using IPoint.Commons.Exceptions;
using IPoint.Data;
using IPoint.Entities;
using Microsoft.EntityFrameworkCore;

string connectionString = "Data Source=" + Path.Combine(Path.GetTempPath(), "recibos.db");
var factura1 = new Factura { SerieYNroInterno = "A-0001", ImportePendiente = 300 };
factura1.Vencimientos.Add(new FacturaVencimiento { Importe = 100 });
factura1.Vencimientos.Add(new FacturaVencimiento { Importe = 200 });
var factura2 = new Factura { SerieYNroInterno = "A-0002", ImportePendiente = 80 };
var pendiente = new Recibo { SerieYNroInterno = "R-0001", MontoPendienteAsignar = 50 };
var compra = new FacturaCompra { SerieYNroInterno = "C-0001", TotalFinalIVAIncl = 121, TipoDocumento = new TipoDocumento() };
compra.Vencimientos.Add(new FacturaVencimiento { Importe = 121 });
using (var context = new IPointEntities(connectionString))
{
    // Dropping and recreating the database makes every run start from the same seeded rows.
    context.Database.EnsureDeleted();
    context.Database.EnsureCreated();
    context.AddRange(factura1, factura2, pendiente, compra);
    context.SaveChanges();
}

var mgr = new FacturacionCommonMgr(connectionString);
var venta = new Recibo { SerieYNroInterno = "R-0002", IDSucursal = 1 };
// 75 plus the 5 discount equals factura2's pending 80, and the next line's 20 goes against the 50
// that the receipt pendiente has left to assign.
venta.DocumentosPagos.Add(new ReciboDocumentoPago { IDDocumentoPago = factura2.IDDocumento, MontoPago = 75, ImporteDescuento = 5 });
venta.DocumentosPagos.Add(new ReciboDocumentoPago { IDDocumentoPago = pendiente.IDDocumento, MontoPago = 20 });
venta.VencimientosPagos.Add(new ReciboVencimientoPago { IDFacturaTEMP = factura1.IDDocumento, IDVencimiento = factura1.Vencimientos[0].ID, MontoPago = 100 });
mgr.SaveReciboVenta(venta);

var pago = new Recibo { SerieYNroInterno = "RC-0001", IDSucursal = 1 };
// Purchase payments name their due-date row through IDVencimientoCompra, while sales payments use
// IDVencimiento.
pago.VencimientosPagos.Add(new ReciboVencimientoPago { IDFacturaTEMP = compra.IDDocumento, IDVencimientoCompra = compra.Vencimientos[0].ID, MontoPago = 21 });
mgr.SaveReciboCompra(pago);

var rechazado = new Recibo { SerieYNroInterno = "R-0003" };
// 500 exceeds even the 300 that factura1 started with, so the save is expected to end in a
// BusinessException, which is reported instead of stopping the program.
rechazado.DocumentosPagos.Add(new ReciboDocumentoPago { IDDocumentoPago = factura1.IDDocumento, MontoPago = 500 });
try
{
    mgr.SaveReciboVenta(rechazado);
}
catch (BusinessException ex)
{
    Console.WriteLine("Rechazado: " + ex.Message);
}

using (var context = new IPointEntities(connectionString))
{
    // Due-date rows need Include to be loaded, while a receipt's payment lists are owned types and
    // load together with each receipt.
    foreach (var f in context.EmptyFacturaSet.Include(x => x.Vencimientos))
        Console.WriteLine(f.SerieYNroInterno + " pendiente " + f.ImportePendiente + ", vencimientos " + string.Join(", ", f.Vencimientos.Select(x => x.ImportePendiente)));
    foreach (var f in context.EmptyFacturaCompraSet)
        Console.WriteLine(f.SerieYNroInterno + " pendiente " + f.ImportePendiente);
    foreach (var r in context.EmptyReciboSet)
        Console.WriteLine(r.SerieYNroInterno + " pendiente de asignar " + r.MontoPendienteAsignar + ", pagos " + (r.DocumentosPagos.Count + r.VencimientosPagos.Count));
}
