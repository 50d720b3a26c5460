/*
 * Due-date instalment. ImportePendiente is derived on each read, so Importe 121 with MontoPago 21
 * gives 100; FechaSaldado is set once the instalment is fully paid.
 */
using System;

namespace IPoint.Entities
{
    public class FacturaVencimiento
    {
        public long ID { get; set; }
        public decimal Importe { get; set; }
        public decimal MontoPago { get; set; }
        public DateTime? FechaSaldado { get; set; }

        public decimal ImportePendiente
        {
            get { return Importe - MontoPago; }
        }
    }
}
