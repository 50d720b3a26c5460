/*
 * Two nested strategies apply a receipt's payments to the documents it settles: one for sales
 * invoices, one for purchase invoices. Each loads the invoices (with installments) and the earlier
 * receipts whose IDs are in the supplied list. It then walks the receipt's document payments and
 * its installment payments, checks each amount against what is still pending, and subtracts it. A
 * document payment reduces an invoice's pending amount or, if no invoice matches, an earlier
 * receipt's amount still to assign; an installment payment reduces both the invoice and the
 * matched installment. Results are registered through ApplyChanges; nothing here saves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IPoint.Entities;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using System.Transactions;
using IPoint.Data;
using Microsoft.EntityFrameworkCore;

namespace IPoint.Common.BL
{
    public partial class FacturacionCommonMgr : BLManager
    {
        /// <summary>
        /// Sales variant: marks each payment row as tracked and stamps its creation time before
        /// applying it.
        /// </summary>
        private class SaveReciboVentaUpdateStrategy
            : SaveReciboUpdateStrategy
        {
            /// <summary>
            /// Every invoice or receipt referenced by the receipt's payments must appear in
            /// idsDocumentosPagos, because all lookups below search only the lists loaded from it.
            /// </summary>
            public override void UpdateDocumentosYVencimientos(IPointEntities context, Entities.Recibo recibo, List<long> idsDocumentosPagos)
            {
                // Vencimientos is included because the installment loop finds the paid installment
                // inside this collection rather than querying it.
                var facturas = context.EmptyFacturaSet
                    .Include(x => x.Vencimientos)
                    .Where(x => idsDocumentosPagos.Contains(x.IDDocumento))
                    .ToList();

                // Receipts are loaded with the same ID list so that a payment can draw on an
                // earlier receipt's unassigned balance instead of an invoice.
                var recibos = context.EmptyReciboSet
                                    .Where(x => idsDocumentosPagos.Contains(x.IDDocumento))
                                    .ToList();
                foreach (var docPago in recibo.DocumentosPagos)
                {
                    // Tracking starts before FechaCreacion is assigned, so that assignment is
                    // recorded as a change.
                    docPago.StartTracking();
                    docPago.FechaCreacion = DateTime.Now;

                    // An invoice match takes precedence; only when none is found is the ID treated
                    // as a receipt.
                    Factura factura = facturas.Where(x => x.IDDocumento == docPago.IDDocumentoPago).FirstOrDefault();
                    if (factura != null)
                    {
                        // The discount counts toward settling the document: MontoPago 80 plus
                        // ImporteDescuento 20 gives 100.
                        decimal importeTotal = docPago.MontoPago + docPago.ImporteDescuento;
                        // Magnitudes are compared, so the sign of either amount does not matter
                        // here; with 100 against a pending 90 this throws. Sales invoices are
                        // expected to already carry a pending amount, since this path does not
                        // initialize it.
                        if (Math.Abs(importeTotal) > Math.Abs(factura.ImportePendiente.Value))
                            throw new BusinessException(
                                    StringUtils.FormatString
                                        (Commons.Properties.Messages.Recibos_ImporteMayorAlPendiente,
                                           factura.SerieYNroInterno, importeTotal, factura.ImportePendiente));

                        // With a pending 150 and a payment of 100, the invoice is left with 50
                        // pending.
                        factura.ImportePendiente = factura.ImportePendiente - Math.Abs(importeTotal);
                        context.ApplyChanges<Factura>(factura);
                    }
                    else
                    {
                        // An ID that matches neither a loaded invoice nor a loaded receipt ends
                        // processing with EntityNotFoundException.
                        Recibo reciboPendiente = recibos.Where(x => x.IDDocumento == docPago.IDDocumentoPago).FirstOrDefault();
                        if (reciboPendiente == null)
                            throw new EntityNotFoundException(typeof(Recibo), docPago.IDDocumentoPago);

                        var importeTotal = docPago.MontoPago + docPago.ImporteDescuento;
                        if (Math.Abs(importeTotal) > Math.Abs(reciboPendiente.MontoPendienteAsignar))
                            throw new BusinessException(
                                    StringUtils.FormatString
                                        (Commons.Properties.Messages.Recibos_ImporteMayorAlPendiente,
                                           reciboPendiente.SerieYNroInterno, importeTotal, reciboPendiente.MontoPendienteAsignar));

                        // Same rule as for invoices: an unassigned 300 minus a 120 payment leaves
                        // 180 still to assign.
                        reciboPendiente.MontoPendienteAsignar = reciboPendiente.MontoPendienteAsignar - Math.Abs(importeTotal);
                        context.ApplyChanges<Recibo>(reciboPendiente);
                    }
                }

                // Installment payments update the invoice total and also the specific installment,
                // so a single payment is checked against two pending amounts.
                foreach (var vencPago in recibo.VencimientosPagos)
                {
                    vencPago.StartTracking();
                    // The installment payment inherits the issuing branch from the receipt.
                    vencPago.IDSucursalEmision = recibo.IDSucursal;
                    vencPago.FechaCreacion = DateTime.Now;

                    // First() throws if the invoice in IDFacturaTEMP was not in the loaded list,
                    // so installment invoices must also be in idsDocumentosPagos.
                    Factura factura = facturas.Where(x => x.IDDocumento == vencPago.IDFacturaTEMP).First();

                    decimal importeTotal = vencPago.MontoPago + vencPago.ImporteDescuento;
                    if (Math.Abs(importeTotal) > Math.Abs(factura.ImportePendiente.Value))
                        throw new BusinessException(
                                StringUtils.FormatString
                                    (Commons.Properties.Messages.Recibos_ImporteMayorAlPendiente,
                                       factura.SerieYNroInterno, importeTotal, factura.ImportePendiente));

                    // The invoice is reduced and applied before the installment check, so a
                    // failing installment check throws after the invoice change has already been
                    // registered.
                    factura.ImportePendiente = factura.ImportePendiente - Math.Abs(importeTotal);
                    context.ApplyChanges<Factura>(factura);

                    // The installment must belong to this invoice; First() throws if the ID is not
                    // in its Vencimientos.
                    var vencimiento = factura.Vencimientos.First(x => x.ID == vencPago.IDVencimiento);
                    if (Math.Abs(importeTotal) > Math.Abs(vencimiento.ImportePendiente))
                        throw new BusinessException(
                                StringUtils.FormatString
                                    (Commons.Properties.Messages.Recibos_ImporteMayorAlPendiente,
                                       factura.SerieYNroInterno + " " + vencimiento, importeTotal, vencimiento.ImportePendiente));

                    // The paid magnitude is added to the installment's MontoPago, and FechaSaldado
                    // is set only when ImportePendiente then reads exactly zero.
                    vencimiento.MontoPago += Math.Abs(importeTotal);
                    if (vencimiento.ImportePendiente == 0)
                       vencimiento.FechaSaldado = DateTime.Today;

                    context.ApplyChanges<FacturaVencimiento>(vencimiento);
                }
            }
        }

        /// <summary>
        /// Purchase variant: same flow, but it does not call StartTracking or set FechaCreacion. It
        /// also fills in a missing pending amount on credit invoices before checking.
        /// </summary>
        private class SaveReciboCompraUpdateStrategy
            : SaveReciboUpdateStrategy
        {
            public override void UpdateDocumentosYVencimientos(IPointEntities context, Entities.Recibo recibo, List<long> idsDocumentosPagos)
            {
                // TipoDocumento is included because EsContado decides whether a missing pending
                // amount may be initialized.
                var facturas = context.EmptyFacturaCompraSet
                                    .Include(x => x.Vencimientos)
                                    .Include(x => x.TipoDocumento)
                                    .Where(x => idsDocumentosPagos.Contains(x.IDDocumento))
                                    .ToList();

                var recibos = context.EmptyReciboSet
                                    .Where(x => idsDocumentosPagos.Contains(x.IDDocumento))
                                    .ToList();

                foreach (var docPago in recibo.DocumentosPagos)
                {
                    FacturaCompra factura = facturas.Where(x => x.IDDocumento == docPago.IDDocumentoPago).FirstOrDefault();
                    if (factura != null)
                    {
                        // A non-cash purchase invoice with no pending amount yet starts from its
                        // VAT-inclusive total. For example, a total of 1210 becomes the pending
                        // amount, and a 200 payment then leaves 1010. A cash-type invoice is not
                        // initialized here.
                        if (!factura.ImportePendiente.HasValue && !factura.TipoDocumento.EsContado)
                        {
                            factura.ImportePendiente = factura.TotalFinalIVAIncl;
                        }

                        decimal importeTotal = docPago.MontoPago + docPago.ImporteDescuento;
                        if (Math.Abs(importeTotal) > Math.Abs(factura.ImportePendiente.Value))
                            throw new BusinessException(
                                    StringUtils.FormatString
                                        (Commons.Properties.Messages.Recibos_ImporteMayorAlPendiente,
                                           factura.SerieYNroInterno, importeTotal, factura.ImportePendiente));

                        factura.ImportePendiente = factura.ImportePendiente - Math.Abs(importeTotal);
                        context.ApplyChanges<FacturaCompra>(factura);
                    }
                    else
                    {
                        // The fallback to an earlier receipt works as in the sales variant and
                        // throws if neither document type matches.
                        Recibo reciboPendiente = recibos.Where(x => x.IDDocumento == docPago.IDDocumentoPago).FirstOrDefault();
                        if (reciboPendiente == null)
                            throw new EntityNotFoundException(typeof(Recibo), docPago.IDDocumentoPago);

                        var importeTotal = docPago.MontoPago + docPago.ImporteDescuento;
                        if (Math.Abs(importeTotal) > Math.Abs(reciboPendiente.MontoPendienteAsignar))
                            throw new BusinessException(
                                    StringUtils.FormatString
                                        (Commons.Properties.Messages.Recibos_ImporteMayorAlPendiente,
                                           reciboPendiente.SerieYNroInterno, importeTotal, reciboPendiente.MontoPendienteAsignar));

                        reciboPendiente.MontoPendienteAsignar = reciboPendiente.MontoPendienteAsignar - Math.Abs(importeTotal);
                        context.ApplyChanges<Recibo>(reciboPendiente);
                    }
                }

                // Installment payments only get the branch assigned; unlike the sales path, no
                // creation time is stamped.
                foreach (var vencPago in recibo.VencimientosPagos)
                {
                    vencPago.IDSucursalEmision = recibo.IDSucursal;
                    FacturaCompra factura = facturas.Where(x => x.IDDocumento == vencPago.IDFacturaTEMP).First();

                    // The same initialization is repeated because an invoice may be paid only
                    // through installments and never reach the loop above.
                    if (!factura.ImportePendiente.HasValue && !factura.TipoDocumento.EsContado)
                    {
                        factura.ImportePendiente = factura.TotalFinalIVAIncl;
                    }

                    decimal importeTotal = vencPago.MontoPago + vencPago.ImporteDescuento;
                    if (Math.Abs(importeTotal) > Math.Abs(factura.ImportePendiente.Value))
                        throw new BusinessException(
                                StringUtils.FormatString
                                    (Commons.Properties.Messages.Recibos_ImporteMayorAlPendiente,
                                       factura.SerieYNroInterno, importeTotal, factura.ImportePendiente));

                    factura.ImportePendiente = factura.ImportePendiente - Math.Abs(importeTotal);
                    context.ApplyChanges(factura);

                    // Purchase installments are matched through IDVencimientoCompra rather than
                    // IDVencimiento.
                    var vencimiento = factura.Vencimientos.First(x => x.ID == vencPago.IDVencimientoCompra);
                    if (Math.Abs(importeTotal) > Math.Abs(vencimiento.ImportePendiente))
                        throw new BusinessException(
                                StringUtils.FormatString
                                    (Commons.Properties.Messages.Recibos_ImporteMayorAlPendiente,
                                      factura.SerieYNroInterno + " " + vencimiento, importeTotal, vencimiento.ImportePendiente));

                    // The installment is marked settled with today's date once its pending amount
                    // reaches zero.
                    vencimiento.MontoPago += Math.Abs(importeTotal);
                    if (vencimiento.ImportePendiente == 0)
                        vencimiento.FechaSaldado = DateTime.Today;

                    context.ApplyChanges(vencimiento);
                }
            }
        }
    }
}
