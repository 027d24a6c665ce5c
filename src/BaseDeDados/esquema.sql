-- The restaurant's database: every table and column that the app's SQL reads or writes, and the
-- small sample data that lets it be used. Loaded by banco.sh into a new database.

CREATE TABLE funcionario (
    id_funcionario      integer PRIMARY KEY,
    nome                text NOT NULL,
    login               text NOT NULL,
    senha               text NOT NULL,
    status_funcionario  boolean NOT NULL DEFAULT true,
    nao_faz_login       boolean NOT NULL DEFAULT false
);

CREATE TABLE auditoria (
    id_auditoria    serial PRIMARY KEY,
    data            date,
    hora            time,
    id_funcionario  integer,
    funcionario     text,
    tela            text,
    acao            text,
    computador      text
);

-- A tab; its number is the table number shown to the waiter.
CREATE TABLE comanda (
    id_comanda                    integer PRIMARY KEY,
    status                        text NOT NULL DEFAULT 'LIVRE',
    obs                           text NOT NULL DEFAULT '',
    data                          date,
    hora                          time,
    funcionario                   text,
    id_funcionario                integer,
    quantidade_couver             integer NOT NULL DEFAULT 0,
    recolhe_couver                boolean NOT NULL DEFAULT false,
    recolhe_taxa                  boolean NOT NULL DEFAULT false,
    couver                        numeric(12,2) NOT NULL DEFAULT 0,
    taxa                          numeric(12,2) NOT NULL DEFAULT 0,
    impresso_fechamento_pendente  boolean NOT NULL DEFAULT false
);

CREATE TABLE comanda_item (
    id_comanda_item               serial PRIMARY KEY,
    id_comanda                    integer NOT NULL REFERENCES comanda,
    id_produto                    integer NOT NULL,
    descricao_produto             text NOT NULL,
    valor_unitario                numeric(12,2) NOT NULL,
    quantidade                    numeric(12,3) NOT NULL,
    valor_total                   numeric(12,2) NOT NULL,
    data                          date NOT NULL,
    hora                          time NOT NULL,
    funcionario                   integer NOT NULL,
    comanda_paga                  boolean NOT NULL DEFAULT false,
    impresso                      boolean NOT NULL DEFAULT false,
    taxa_servico                  numeric(12,2) NOT NULL DEFAULT 0,
    obs                           text NOT NULL DEFAULT '',
    status                        text NOT NULL DEFAULT 'PRODUCAO',
    impresso_fechamento_pendente  boolean NOT NULL DEFAULT false
);

-- Some of the app reads a tab as a table (mesa) and its items as table items (mesa_item): the same
-- rows under those names, so that what one part writes the other reads.
CREATE VIEW mesa AS
    SELECT id_comanda AS id_mesa, data, hora, funcionario, id_funcionario, status, quantidade_couver,
           recolhe_couver, recolhe_taxa, couver, taxa, impresso_fechamento_pendente
    FROM comanda;

CREATE VIEW mesa_item AS
    SELECT id_comanda AS id_mesa, status, impresso_fechamento_pendente
    FROM comanda_item;

CREATE TABLE produto_grupo (
    id_produto_grupo                integer PRIMARY KEY,
    descricao                       text NOT NULL,
    endereco_impressora             text,
    endereco_impressora_secundaria  text,
    status                          boolean NOT NULL DEFAULT true,
    posicao_pesquisa_app            integer NOT NULL DEFAULT 0,
    nao_soma_na_taxa_servico        boolean NOT NULL DEFAULT false
);

CREATE TABLE produto_subgrupo (
    id_produto_subgrupo  integer PRIMARY KEY,
    id_produto_grupo     integer NOT NULL REFERENCES produto_grupo,
    descricao            text NOT NULL,
    status               boolean NOT NULL DEFAULT true
);

CREATE TABLE produto_grupo_observacao (
    id_produto_grupo_obs  integer PRIMARY KEY,
    id_produto_grupo      integer NOT NULL REFERENCES produto_grupo,
    descricao             text NOT NULL,
    valor                 numeric(12,2)
);

CREATE TABLE produto (
    id_produto            integer PRIMARY KEY,
    descricao             text NOT NULL,
    valor_venda           numeric(12,2) NOT NULL,
    id_grupo              integer REFERENCES produto_grupo,
    id_subgrupo           integer REFERENCES produto_subgrupo,
    codigo_fornecedor     text,
    vende_produto         boolean NOT NULL DEFAULT true,
    status                boolean NOT NULL DEFAULT true,
    posicao_pesquisa_app  integer NOT NULL DEFAULT 0
);

CREATE TABLE servico (
    id_servico   integer PRIMARY KEY,
    descricao    text NOT NULL,
    valor_venda  numeric(12,2) NOT NULL
);

-- Percentages as the owner types them: taxa_servico 10 is 10 %, porcentagem_divisao_item 50 is a
-- half portion.
CREATE TABLE configuracao_cheff (
    taxa_servico              numeric(5,2),
    utiliza_couver            boolean,
    couver                    numeric(12,2) NOT NULL DEFAULT 0,
    porcentagem_divisao_item  numeric(5,2),
    id_couver                 integer REFERENCES servico
);

CREATE TABLE configuracao_venda (
    forma_pesquisa_pdv  integer
);

INSERT INTO funcionario (id_funcionario, nome, login, senha) VALUES
    (1, 'ANA SOUZA', 'ANA', md5('1234')),
    (2, 'BRUNO LIMA', 'BRUNO', md5('4321'));

INSERT INTO comanda (id_comanda) SELECT generate_series(1, 20);

INSERT INTO produto_grupo (id_produto_grupo, descricao, posicao_pesquisa_app, nao_soma_na_taxa_servico) VALUES
    (1, 'BEBIDAS', 1, false),
    (2, 'PRATOS', 2, false),
    (3, 'SOBREMESAS', 3, true);

INSERT INTO produto_subgrupo (id_produto_subgrupo, id_produto_grupo, descricao) VALUES
    (1, 1, 'REFRIGERANTES'),
    (2, 1, 'SUCOS');

INSERT INTO produto_grupo_observacao (id_produto_grupo_obs, id_produto_grupo, descricao, valor) VALUES
    (1, 1, 'SEM GELO', NULL),
    (2, 1, 'COM LIMAO', NULL),
    (3, 2, 'BEM PASSADO', NULL),
    (4, 2, 'SEM SAL', NULL);

INSERT INTO produto (id_produto, descricao, valor_venda, id_grupo, id_subgrupo, codigo_fornecedor) VALUES
    (1, 'COCA-COLA LATA', 6.00, 1, 1, '7891'),
    (2, 'GUARANA LATA', 5.50, 1, 1, '7892'),
    (3, 'SUCO DE LARANJA', 8.00, 1, 2, NULL),
    (4, 'FILE A PARMEGIANA', 45.00, 2, NULL, NULL),
    (5, 'FRANGO GRELHADO', 32.00, 2, NULL, NULL),
    (6, 'PUDIM', 12.00, 3, NULL, NULL);

INSERT INTO servico (id_servico, descricao, valor_venda) VALUES (1, 'COUVER ARTISTICO', 5.00);

INSERT INTO configuracao_cheff (taxa_servico, utiliza_couver, couver, porcentagem_divisao_item, id_couver)
    VALUES (10, true, 5.00, 50, 1);

INSERT INTO configuracao_venda (forma_pesquisa_pdv) VALUES (1);
