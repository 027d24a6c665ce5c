/*
 * Reads and writes tab rows through the static Postgres helper: each method opens the shared
 * connection, builds one command, binds its parameters, runs it and closes the connection in a
 * finally block. The loading methods fill MesaModel instances from the comanda and mesa tables.
 * The business methods set status, waiter and open time on an instance and persist it through
 * Atualizar or AtualizarObs. Errors in the CRUD and loading methods are shown through
 * Excecoes.Mostrar and swallowed, so callers get an empty or partial list, a zero or an unchanged
 * instance rather than an exception; the business methods record theirs with
 * Auditoria.GravarAuditoria. Status values are the StatusMesa strings, and the display properties
 * at the end derive colour, labels and flags from them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Sylatix.Cheff.BaseDeDados;
using Sylatix.Cheff.Mensagens;
using Sylatix.Cheff.Paginas;

namespace Sylatix.Cheff.Modelos
{
    public class MesaModel
    {
        /// <summary>
        /// Holds 200 slots, but creating the array creates no lists, so every slot is null until a
        /// list is assigned to it.
        /// </summary>
        public static List<ProdutoItem>[] produtos = new List<ProdutoItem>[200];
        public static List<ProdutoItem> listaProdutos = null;
        public static List<MesaItemModel> listaExtrato = null;
        public static List<ProdutoModel> listaCarrinho = null;

        #region CRUD
        /// <summary>
        /// Writes status, the cover count, the waiter and the open date and time; the other fields
        /// set on this instance stay in memory and never reach the database here.
        /// </summary>
        void Atualizar()
        {
            try
            {
                // Parameters are bound after ExecutarComando and before ExecutarNoBanco, the same
                // sequence every command in this class follows.
                string Q_atualizar = @"UPDATE comanda SET 
                                status = @status,
                                quantidade_couver = @quantidade_couver,
                                funcionario = @funcionario,
                                id_funcionario = @id_funcionario,
                                data = @data,
                                hora = @hora
                            WHERE id_comanda = @id";
                Postgres.AbrirConexao();
                Postgres.ExecutarComando(Q_atualizar);
                Postgres.AdicionarParametro("@id", id);
                Postgres.AdicionarParametro("@status", status);
                Postgres.AdicionarParametro("@quantidade_couver", quantidadeCouver);
                // A null waiter name is sent as DBNull, but funcionario itself must be set:
                // reading .nome on a null funcionario throws, the catch shows the error and no row
                // is written.
                Postgres.AdicionarParametro("@funcionario", (object)funcionario.nome ?? DBNull.Value);
                Postgres.AdicionarParametro("@id_funcionario", funcionario.id);
                // Only the calendar date goes into data, and the time of day is stored separately
                // in hora, so any time carried by data is dropped.
                Postgres.AdicionarParametro("@data", data.Date);
                Postgres.AdicionarParametro("@hora", hora);
                Postgres.ExecutarNoBanco();
            }
            catch (Exception erro) { Excecoes.Mostrar(erro); }
            finally { Postgres.FecharConexao(); }
        }
        public void AtualizarObs(string obs)
        {
            try
            {
                // Status is written together with the observation, so Livre can set LIVRE and
                // clear the note in one statement.
                string Q_atualizar = @"UPDATE comanda SET 
                                status = @status,
                                obs = @obs
                            WHERE id_comanda = @id";
                Postgres.AbrirConexao();
                Postgres.ExecutarComando(Q_atualizar);
                Postgres.AdicionarParametro("@id", id);
                Postgres.AdicionarParametro("@status", status);
                Postgres.AdicionarParametro("@obs", obs);
                Postgres.ExecutarNoBanco();
            }
            catch (Exception erro) { Excecoes.Mostrar(erro); }
            finally { Postgres.FecharConexao(); }
        }
        public static void AtualizarObservacaoComanda(Int32 id_comanda, string obs)
        {
            try
            {
                // Unlike AtualizarObs, this static form leaves status untouched and needs only the
                // tab number.
                string Qatualizar = @"UPDATE comanda SET obs = @obs
                            WHERE id_comanda = @id";
                Postgres.AbrirConexao();
                Postgres.ExecutarComando(Qatualizar);
                Postgres.AdicionarParametro("@id", id_comanda);
                // The note is stored upper-cased, so "sem sal" is saved as "SEM SAL"; a null obs
                // throws at ToUpper, and the catch shows it without any write.
                Postgres.AdicionarParametro("@obs", obs.ToUpper());
                Postgres.ExecutarNoBanco();
            }
            catch (Exception erro) { Excecoes.Mostrar(erro); }
            finally { Postgres.FecharConexao(); }
        }
        public void AtualizarImpressaoItems()
        {
            try
            {
                // Only this tab's mesa_item rows still in PRODUCAO are flagged; items in any other
                // state keep their flag as it is.
                string Q_atualizar = @"UPDATE mesa_item SET
                                impresso_fechamento_pendente = @impresso_fechamento_pendente
                            WHERE   
                                id_mesa                      = @id
                            AND status                       = 'PRODUCAO'";
                Postgres.AbrirConexao();
                Postgres.ExecutarComando(Q_atualizar);
                Postgres.AdicionarParametro("id", id);
                Postgres.AdicionarParametro("impresso_fechamento_pendente", true);
                Postgres.ExecutarNoBanco();
            }
            catch (Exception erro) { Excecoes.Mostrar(erro); }
            finally { Postgres.FecharConexao(); }
        }
        void AtualizarImpressaoMesa()
        {
            try
            {
                // Sets the pending-print flag on the mesa row itself, not on its items.
                string Q_atualizar = @"UPDATE  mesa          SET      
                                impresso_fechamento_pendente    = @impresso_fechamento_pendente
                            WHERE
                                id_mesa                         = @id";
                Postgres.AbrirConexao();
                Postgres.ExecutarComando(Q_atualizar);
                Postgres.AdicionarParametro("id", id);
                Postgres.AdicionarParametro("impresso_fechamento_pendente", true);
                Postgres.ExecutarNoBanco();
            }
            catch (Exception erro) { Excecoes.Mostrar(erro); }
            finally { Postgres.FecharConexao(); }
        }
        #endregion

        #region Carregar
        /// <summary>
        /// Tabs with at least one unpaid comanda_item count as in use, and so do tabs that are
        /// OCUPADA or FECHAMENTO with no such item, which the free list leaves out.
        /// </summary>
        public static ObservableCollection<MesaModel> CarregarTodasEmUso()
        {
            ObservableCollection<MesaModel> lista = new ObservableCollection<MesaModel>();
            try
            {
                // The LEFT JOIN gives one row per item, so a tab with three unpaid items appears
                // three times until GROUP BY collapses it to one entry; a tab with no items still
                // gets a row with null item columns and qualifies only through its status.
                string sql = @"SELECT c.id_comanda, c.status
                        FROM comanda AS c
                        LEFT JOIN comanda_item  AS ci  ON (ci.id_comanda = c.id_comanda)
                        WHERE ci.comanda_paga =  False OR c.status IN ('OCUPADA', 'FECHAMENTO')
                        GROUP BY c.id_comanda
                        ORDER BY c.id_comanda";
                // The shared connection is closed first, so AbrirConexao starts from a closed
                // state even if a previous caller left it open.
                Postgres.FecharConexao();
                Postgres.AbrirConexao();
                Postgres.ExecutarComando(sql);
                // The reader is taken straight from Postgres.Cmd into a local variable instead of
                // going through ExecutarLeitura and Postgres.Leitor.
                Npgsql.NpgsqlDataReader linha = Postgres.Cmd.ExecuteReader();
                while (linha.Read())
                {
                    lista.Add(new MesaModel()
                    {                                                
                        id = int.Parse(linha["id_comanda"].ToString()),
                        numeroComanda = int.Parse(linha["id_comanda"].ToString()),
                        status = linha["status"].ToString()
                    });
                }
            }
            catch (Exception erro) { Excecoes.Mostrar(erro); }
            finally { Postgres.FecharConexao(); }
            return lista;
        }
        public static ObservableCollection<MesaModel> CarregarTodasLivres()
        {
            ObservableCollection<MesaModel> lista = new ObservableCollection<MesaModel>();
            try
            {
                // Rows with a NULL status fail both != tests in SQL and are left out. Every row
                // that passes, CONFERIR ones included, is reported as LIVRE whatever its stored
                // status.
                string Q_carregar = @"SELECT * 
                                FROM comanda 
                                WHERE status != 'OCUPADA'
                                AND status != 'FECHAMENTO'
                                ORDER BY id_comanda";
                Postgres.AbrirConexao();
                Postgres.ExecutarComando(Q_carregar);
                Postgres.ExecutarLeitura();
                while (Postgres.Leitor.Read())
                {
                    lista.Add(new MesaModel()
                    {
                        id = int.Parse(Postgres.Leitor["id_comanda"].ToString()),
                        numeroComanda = int.Parse(Postgres.Leitor["id_comanda"].ToString()),
                        status = "LIVRE"
                    });
                }
            }
            catch (Exception erro) { Excecoes.Mostrar(erro); }
            finally { Postgres.FecharConexao(); }
            return lista;
        }
        public static Task<ObservableCollection<MesaModel>> CarregarTodasAsync()
        {
            // Only the in-use list is loaded on the thread pool; free tabs still come from a
            // separate call to CarregarTodasLivres.
            return Task.Run(() =>
            {
                return CarregarTodasEmUso();
            });
        }
        private void CarregarPorId(int id)
        {
            try
            {
                // Reads from the mesa table. The coalesce defaults make a row with empty columns
                // load as LIVRE with one cover, both collect flags off and zero couver and taxa.
                string Q_carregar = @"SELECT
                                data,
                                hora,
                                funcionario,
                                coalesce(id_funcionario, 0)         AS id_funcionario,
                                coalesce(status, 'LIVRE')		    AS status,
                                coalesce(quantidade_couver, 1)	    AS quantidade_couver,
                                coalesce(recolhe_couver, FALSE) 	AS recolhe_couver,
                                coalesce(recolhe_taxa,   FALSE) 	AS recolhe_taxa,
                                coalesce(couver,0)			        AS couver,
                                coalesce(taxa,  0)			        AS taxa
                            FROM	
                                mesa
                            WHERE
                                id_mesa = @id";
                Postgres.AbrirConexao();
                Postgres.ExecutarComando(Q_carregar);
                Postgres.AdicionarParametro("id", id);
                Postgres.ExecutarLeitura();
                // When no row matches, the instance is left as it was, including its id.
                if (Postgres.Leitor.Read())
                {
                    this.id = id;
                    this.numeroComanda = this.id;
                    // A NULL column read through ToString gives an empty string, so an empty or
                    // NULL data or hora falls back to the current date or time of day.
                    this.data = string.IsNullOrEmpty(Postgres.Leitor["data"].ToString()) ? DateTime.Now : DateTime.Parse(Postgres.Leitor["data"].ToString());
                    this.hora = string.IsNullOrEmpty(Postgres.Leitor["hora"].ToString()) ? DateTime.Now.TimeOfDay : TimeSpan.Parse(Postgres.Leitor["hora"].ToString());
                    this.status = Postgres.Leitor["status"].ToString();
                    this.quantidadeCouver = int.Parse(Postgres.Leitor["quantidade_couver"].ToString());
                    this.recolheCouver = bool.Parse(Postgres.Leitor["recolhe_couver"].ToString());
                    this.recolhetaxa = bool.Parse(Postgres.Leitor["recolhe_taxa"].ToString());
                    this.couver = decimal.Parse(Postgres.Leitor["couver"].ToString());
                    this.taxa = decimal.Parse(Postgres.Leitor["taxa"].ToString());
                    // A NULL waiter name loads as an empty string rather than null, so a later
                    // Atualizar writes an empty name instead of DBNull.
                    this.funcionario = new FuncionarioModel()
                    {
                        id = int.Parse(Postgres.Leitor["id_funcionario"].ToString()),
                        nome = Postgres.Leitor["funcionario"].ToString(),
                    };
                }
            }
            catch (Exception erro) { Excecoes.Mostrar(erro); }
            finally { Postgres.FecharConexao(); }
        }
        public static int SelecionaQtdCouver(int id)
        {
            Int32 qtd_couver = 0;
            try
            {
                string Q_carregar = @"SELECT quantidade_couver FROM mesa WHERE id_mesa = @id ";
                Postgres.AbrirConexao();
                Postgres.ExecutarComando(Q_carregar);
                Postgres.AdicionarParametro("id", id);
                Postgres.ExecutarLeitura();
                if (Postgres.Leitor.Read())
                {
                    // A NULL quantidade_couver reads as an empty string and Int32.Parse throws;
                    // the catch then leaves the result at 0, the same as when no row exists.
                    qtd_couver = Int32.Parse(Postgres.Leitor["quantidade_couver"].ToString());
                }
                else
                {
                    qtd_couver = 0;
                }
            }
            catch (Exception erro) { Excecoes.Mostrar(erro); }
            finally { Postgres.FecharConexao(); }
            return qtd_couver;
        }
        public static void Transferir(int numeroOrigem, int numeroDestino)
        {
            // The origin's stored state is loaded and then readdressed to the destination, so the
            // destination row receives the origin's status, waiter, date and time.
            MesaModel mesaorigem = new MesaModel();
            mesaorigem.CarregarPorId(numeroOrigem);
            mesaorigem.numeroComanda = mesaorigem.id = numeroDestino;
            // The origin row is reset to LIVRE with a fresh FuncionarioModel and the current date
            // and time.
            MesaModel mesaLivre = new MesaModel()
            {
                id = numeroOrigem,
                numeroComanda = numeroOrigem,
                funcionario = new FuncionarioModel(),
                data = DateTime.Now,
                hora = DateTime.Now.TimeOfDay,
                status = StatusMesa.Livre,
            };
            // The destination's covers are read before any write and added to the origin's: 2
            // covers moved onto a tab holding 3 leave the destination with 5.
            int QtdCouver2 = SelecionaQtdCouver(numeroDestino);
            mesaorigem.quantidadeCouver = mesaorigem.quantidadeCouver + QtdCouver2;
            mesaorigem.Atualizar();
            // Atualizar handles its own errors, so a failed write here does not stop the next
            // write or the item transfer.
            mesaLivre.Atualizar();
            // Items move last, after both tab rows have been written.
            MesaItemModel.TransferirItens(numeroOrigem, numeroDestino);
        }
        #endregion

        #region Negocio
        public void AbrirMesa()
        {
            AbrirMesa(this);
        }
        public static void AbrirMesa(MesaModel mesa)
        {
            try
            {
                // SessaoModel.Usuario must be set, because Atualizar reads its id; the cover count
                // is written as it currently stands on the instance.
                mesa.status = StatusMesa.Ocupado;
                mesa.funcionario = SessaoModel.Usuario;
                mesa.data = DateTime.Now;
                mesa.hora = DateTime.Now.TimeOfDay;             
                mesa.Atualizar();
            }
            catch (Exception ex)
            {
                // The audit date and time are built without zero padding, so 9:05:03 is written as
                // 9:5:3.
                Auditoria.GravarAuditoria(DateTime.Now.Day + "/" + DateTime.Now.Date.Month + "/" + DateTime.Now.Date.Year,
                        DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second, SessaoModel.Usuario.id, SessaoModel.Usuario.nome, "MODEL INFRA DATA", "ABRIRMESA(): LOG ERRO: " + ex.ToString(), "APLICATIVO");
            }
        }
        public void ComandaLivre()
        {
            Livre(this);
        }
        public void FecharComanda()
        {
            FecharComanda(this);
        }
        public static void Livre(MesaModel comanda)
        {
            comanda.status = StatusMesa.Livre;
            // This single statement writes the LIVRE status and an empty observation together.
            comanda.AtualizarObs("");
            CarregarTodasEmUso();
            CarregarTodasLivres();
        }
        public static void FecharComanda(MesaModel comanda)
        {
            try
            {
                // The stored waiter, date and covers are read first, so Atualizar writes them back
                // unchanged along with the new status.
                comanda.CarregarPorId(comanda.id);
                comanda.status = StatusMesa.Fechamento;
                comanda.Atualizar();
                CarregarTodasEmUso();
                CarregarTodasLivres();
            }
            catch (Exception ex)
            {
                Auditoria.GravarAuditoria(DateTime.Now.Day + "/" + DateTime.Now.Date.Month + "/" + DateTime.Now.Date.Year,
                        DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second, SessaoModel.Usuario.id, SessaoModel.Usuario.nome, "MODEL INFRA DATA", "FECHARCOMANDA(): LOG ERRO: " + ex.ToString(), "APLICATIVO");
            }
        }
        public void Enviar(List<ProdutoModel> listaProdutos)
        {
            Enviar(listaProdutos, this);
        }
        public static void Enviar(List<ProdutoModel> listaProdutos, MesaModel mesa)
        {
            try
            {
                // The audit fields are computed once per call, so every item sent in the same call
                // shares one timestamp and user.
                string data = (DateTime.Now.Day + "/" + DateTime.Now.Date.Month + "/" + DateTime.Now.Date.Year);
                string hora = (DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second);
                int id_funcionario = SessaoModel.Usuario.id;
                string usuario = SessaoModel.Usuario.nome;
                string nome = SessaoModel.Usuario.nome;
                string tela = "PAGINA ENVIAR ITENS";
                string acao = "GRAVANDO ITEM ";
                string computador = "APLICATIVO";
                // ToList converts every product before any Cadastrar runs, so a conversion failure
                // stores nothing. An exception thrown by a Cadastrar call stops the loop, leaving
                // earlier items stored and later ones unsent, and the catch records it.
                listaProdutos.Select(x => MesaItemModel.ParaMesaItem(x, mesa)).ToList().ForEach(x => x.Cadastrar(data, hora, id_funcionario, nome, tela, acao, computador));
            }
            catch (Exception ex)
            {
                Auditoria.GravarAuditoria(DateTime.Now.Day + "/" + DateTime.Now.Date.Month + "/" + DateTime.Now.Date.Year,
                        DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second, SessaoModel.Usuario.id, SessaoModel.Usuario.nome, "MODEL INFRA DATA", "ENVIAR PRODUTOS(): LOG ERRO: " + ex.ToString(), "APLICATIVO");
            }
        }
        #endregion


        public int                  id                  { get; set; }
        public int                  numeroComanda       { get; set; }
        public DateTime             data                { get; set; }
        public TimeSpan             hora                { get; set; }
        public string               status              { get; set; }
        public string               cliente             { get; set; }
        public int                  quantidadeCouver    { get; set; }
        public FuncionarioModel     funcionario         { get; set; }

        public bool                 recolheCouver       { get; set; }
        public bool                 recolhetaxa         { get; set; }
        public decimal              couver              { get; set; }
        public decimal              taxa                { get; set; }

        /// <summary>
        /// The total is computed from quantidadeCouver by ConfiguracaoCheff.GetCouver on every
        /// read, not taken from the loaded couver amount.
        /// </summary>
        public decimal              TotalCouver         { get { return (ConfiguracaoCheff.GetCouver(quantidadeCouver)); } }
        /// <summary>
        /// Only tabs in CONFERIR are disabled.
        /// </summary>
        public bool                 habilitado          { get { return !IsConferir; } }
        public string               imagem              { get; set; }
        public string               corMesa             { get { return GetCor(); } }
        /// <summary>
        /// Pads to two digits: 7 gives "07", while 123 stays "123".
        /// </summary>
        public string               numeroFormatado     { get { return this.numeroComanda.ToString("D2"); } }
        /// <summary>
        /// These flags compare without regard to case through StatusMesa, and each throws if status
        /// is null.
        /// </summary>
        public bool                 IsLivre             { get { return StatusMesa.IsLivre(status); } }
        public bool                 IsOcupado           { get { return StatusMesa.IsOcupado(status); } }
        public bool                 IsFechamento        { get { return StatusMesa.IsFechamento(status); } }
        public bool                 IsConferir          { get { return StatusMesa.IsConferir(status); } }


        /// <summary>
        /// Three digits with a leading space: 7 gives " 007".
        /// </summary>
        public string nome { get { return string.Format(" {0:D3}", numeroComanda); } }
        public string entrada
        {
            get
            {
                // Only OCUPADA tabs get the label; every other status returns null.
                if (false == IsOcupado) { return null; }
                return string.Format("EM USO");
            }
        }
        private string GetCor()
        {
            // The checks run in this order, and any status other than LIVRE, OCUPADA or
            // FECHAMENTO, whether CONFERIR or an unknown value, gets the MesaConferir colour.
            if (IsLivre) { return App.MesaDisponivel; }
            if (IsOcupado) { return App.MesaOcupada; }
            if (IsFechamento) { return App.MesaFechamento; }
            return App.MesaConferir;
        }
    }
}
