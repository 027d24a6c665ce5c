using System.Linq;
using Sylatix.Cheff.Modelos;
using Xunit;

namespace Testes
{
    public class BancoTeste : Base
    {
        [Fact]
        public void ConfiguracaoSalvaLevaAoBancoQueListaOsGarcons()
        {
            Assert.Equal(new[] { "ANA", "BRUNO" }, FuncionarioModel.CarregarTodos().Select(f => f.nome));
        }
    }
}
