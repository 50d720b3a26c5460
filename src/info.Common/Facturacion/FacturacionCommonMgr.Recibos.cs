/*
 * Saves sales and purchase receipts through one routine; the two differ only in the strategy
 * applied to the paid documents and due dates. Each save opens its own context, gathers the IDs of
 * every paid document, lets the strategy update them, then adds the receipt and commits once. A
 * strategy that throws therefore leaves the database untouched.
 */
using System.Collections.Generic;
using System.Linq;
using IPoint.Data;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class FacturacionCommonMgr
    {
        public FacturacionCommonMgr(string connectionString)
            : base(connectionString)
        {
        }

        public void SaveReciboVenta(Recibo recibo)
        {
            SaveRecibo(recibo, new SaveReciboVentaUpdateStrategy());
        }

        public void SaveReciboCompra(Recibo recibo)
        {
            SaveRecibo(recibo, new SaveReciboCompraUpdateStrategy());
        }

        private void SaveRecibo(Recibo recibo, SaveReciboUpdateStrategy strategy)
        {
            using (IPointEntities context = CreateContext())
            {
                // Due-date lines contribute the ID of their owning document, so the list may
                // contain the same ID more than once.
                List<long> idsDocumentosPagos = recibo.DocumentosPagos.Select(x => x.IDDocumentoPago)
                    .Concat(recibo.VencimientosPagos.Select(x => x.IDFacturaTEMP))
                    .ToList();

                // The strategy runs before ApplyChanges, so its checks happen before anything is
                // added to the context.
                strategy.UpdateDocumentosYVencimientos(context, recibo, idsDocumentosPagos);
                context.ApplyChanges(recibo);
                context.SaveChanges();
            }
        }

        private abstract class SaveReciboUpdateStrategy
        {
            public abstract void UpdateDocumentosYVencimientos(IPointEntities context, Recibo recibo, List<long> idsDocumentosPagos);
        }
    }
}
