using System;
using DorraNex.BL;
using DorraNex.ViewModel;
using MobileDataModel;
using Xunit;

namespace Enterprise.Tests
{
    public class DorraNexTests
    {
        [Fact]
        public void ReciboVM_Fecha_ReadsTheLongItStartsWithAndTheIntItIsSetTo()
        {
            AutenticacionBL.Usuario = new Usuario { Id = 7 };
            var recibo = new ReciboVM();

            // The constructor stores yyyyMMddHHmmss; the Fecha setter stores yyyyMMdd in the same field.
            Assert.True(Math.Abs((DateTime.Now - recibo.Fecha).TotalSeconds) < 5);
            recibo.Fecha = new DateTime(2024, 2, 29, 15, 30, 0);
            Assert.Equal(20240229L, recibo.Recibo.Fecha);
            Assert.Equal(new DateTime(2024, 2, 29), recibo.Fecha);
        }
    }
}
