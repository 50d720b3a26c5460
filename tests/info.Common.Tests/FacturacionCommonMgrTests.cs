/*
 * Integration tests that run FacturacionCommonMgr against real SQLite files. Each test seeds
 * documents with Store, saves a receipt through the manager, then reopens a fresh context to check
 * the stored balances. They cover a sales receipt, a purchase receipt on invoices with no pending
 * amount, and three rejected receipts that must leave everything as it was.
 */
using System;
using System.IO;
using System.Linq;
using IPoint.Common.BL;
using IPoint.Commons.Exceptions;
using IPoint.Data;
using IPoint.Entities;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace IPoint.Common.Tests
{
    public class FacturacionCommonMgrTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own database file.
        /// </summary>
        private readonly string connectionString = "Data Source=" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

        /// <summary>
        /// EnsureCreated does nothing once the schema exists, and the returned object carries the
        /// IDs that the save assigned.
        /// </summary>
        private T Store<T>(T documento)
        {
            using (var context = new IPointEntities(connectionString))
            {
                context.Database.EnsureCreated();
                context.Add(documento);
                context.SaveChanges();
            }
            return documento;
        }

        /// <summary>
        /// Invoice A-1 has a pending 100, split into due dates of 60 and 40.
        /// </summary>
        private Factura StoreFactura()
        {
            return Store(new Factura
            {
                SerieYNroInterno = "A-1",
                ImportePendiente = 100,
                Vencimientos = { new FacturaVencimiento { Importe = 60 }, new FacturaVencimiento { Importe = 40 } }
            });
        }

        [Fact]
        public void SaveReciboVenta()
        {
            var factura = StoreFactura();
            var pendiente = Store(new Recibo { MontoPendienteAsignar = 50 });
            var recibo = new Recibo { IDSucursal = 3 };
            // The 15 plus the 5 discount should take the unassigned 50 down to 30.
            recibo.DocumentosPagos.Add(new ReciboDocumentoPago { IDDocumentoPago = pendiente.IDDocumento, MontoPago = 15, ImporteDescuento = 5 });
            recibo.VencimientosPagos.Add(new ReciboVencimientoPago { IDFacturaTEMP = factura.IDDocumento, IDVencimiento = factura.Vencimientos[0].ID, MontoPago = 60 });

            new FacturacionCommonMgr(connectionString).SaveReciboVenta(recibo);

            using (var context = new IPointEntities(connectionString))
            {
                var guardada = context.EmptyFacturaSet.Include(x => x.Vencimientos).Single();
                // Paying the 60 due date lowers the invoice from 100 to 40, and only that due
                // date, the lower ID, is dated as settled today.
                Assert.Equal(40, guardada.ImportePendiente);
                Assert.Equal(new DateTime?[] { DateTime.Today, null }, guardada.Vencimientos.OrderBy(x => x.ID).Select(x => x.FechaSaldado));
                Assert.Equal(30, context.EmptyReciboSet.Single(x => x.IDDocumento == pendiente.IDDocumento).MontoPendienteAsignar);
                var guardado = context.EmptyReciboSet.Single(x => x.IDDocumento == recibo.IDDocumento);
                Assert.Single(guardado.DocumentosPagos);
                // The receipt's IDSucursal 3 is expected on its due-date line as
                // IDSucursalEmision.
                Assert.Equal(3, guardado.VencimientosPagos.Single().IDSucursalEmision);
            }
        }

        [Fact]
        public void SaveReciboCompra_CreditoPartiendoDelTotal()
        {
            // No ImportePendiente is set, so the pending amount must start from TotalFinalIVAIncl
            // 121; paying 21 leaves 100 on both the invoice and its due date.
            var factura = Store(new FacturaCompra
            {
                TotalFinalIVAIncl = 121,
                TipoDocumento = new TipoDocumento(),
                Vencimientos = { new FacturaVencimiento { Importe = 121 } }
            });
            // An invoice with no due dates, paid as a whole document: 50 less 10 leaves 40.
            var pagada = Store(new FacturaCompra { TotalFinalIVAIncl = 50, TipoDocumento = new TipoDocumento() });
            var recibo = new Recibo();
            recibo.DocumentosPagos.Add(new ReciboDocumentoPago { IDDocumentoPago = pagada.IDDocumento, MontoPago = 10 });
            recibo.VencimientosPagos.Add(new ReciboVencimientoPago { IDFacturaTEMP = factura.IDDocumento, IDVencimientoCompra = factura.Vencimientos[0].ID, MontoPago = 21 });

            new FacturacionCommonMgr(connectionString).SaveReciboCompra(recibo);

            using (var context = new IPointEntities(connectionString))
            {
                var guardada = context.EmptyFacturaCompraSet.Include(x => x.Vencimientos).Single(x => x.IDDocumento == factura.IDDocumento);
                Assert.Equal(100, guardada.ImportePendiente);
                Assert.Equal(40, context.EmptyFacturaCompraSet.Single(x => x.IDDocumento == pagada.IDDocumento).ImportePendiente);
                Assert.Equal(100, guardada.Vencimientos.Single().ImportePendiente);
                Assert.Single(context.EmptyReciboSet.Single().VencimientosPagos);
            }
        }

        [Fact]
        public void SaveRecibo_RechazadoNoGuardaNada()
        {
            var factura = StoreFactura();
            var mgr = new FacturacionCommonMgr(connectionString);
            var sobreFactura = new Recibo();
            // 90 plus the 11 discount is 101 against a pending 100, and the error message must
            // name the document A-1.
            sobreFactura.DocumentosPagos.Add(new ReciboDocumentoPago { IDDocumentoPago = factura.IDDocumento, MontoPago = 90, ImporteDescuento = 11 });
            var sobreVencimiento = new Recibo();
            // 41 paid against the second due date, which is only 40.
            sobreVencimiento.VencimientosPagos.Add(new ReciboVencimientoPago { IDFacturaTEMP = factura.IDDocumento, IDVencimiento = factura.Vencimientos[1].ID, MontoPago = 41 });
            var desconocido = new Recibo();
            // No document has ID 999, so the purchase save must fail with EntityNotFoundException.
            desconocido.DocumentosPagos.Add(new ReciboDocumentoPago { IDDocumentoPago = 999, MontoPago = 1 });

            // Assert.Throws matches the exact type, so these two must throw a plain
            // BusinessException and not a subclass.
            Assert.Contains("A-1", Assert.Throws<BusinessException>(() => mgr.SaveReciboVenta(sobreFactura)).Message);
            Assert.Throws<BusinessException>(() => mgr.SaveReciboVenta(sobreVencimiento));
            Assert.Throws<EntityNotFoundException>(() => mgr.SaveReciboCompra(desconocido));

            using (var context = new IPointEntities(connectionString))
            {
                // None of the three receipts was stored, and the invoice's pending amount and
                // due-date payments are unchanged.
                Assert.Empty(context.EmptyReciboSet);
                var guardada = context.EmptyFacturaSet.Include(x => x.Vencimientos).Single();
                Assert.Equal(100, guardada.ImportePendiente);
                Assert.All(guardada.Vencimientos, x => Assert.Equal(0, x.MontoPago));
            }
        }
    }
}
