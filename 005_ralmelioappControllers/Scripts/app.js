// The back office's shell (Views/Home/Angular.cshtml): AngularJS with ui-router. The states come
// from Config/GetAllRota (Codigo "state-...", Url, UrlTemplate = the MVC partial, Controlador
// "...Controller"), the menus from Config/GetAllNavegacao*. Every screen partial is served by the
// site and driven by one generic controller (TelaController) registered under each route's
// Controlador name. Every JSON action answers {Status, Message, Data}: 0 Êxito, 1 AvisoLicenciamento,
// -1 Falha, -2 LicenciamentoPendente; 1 and -2 open the licence dialog.
(function () {
    'use strict';

    var app = angular.module('ralmelio', ['ui.router']);
    var controllerProvider;

    app.config(['$controllerProvider', '$urlRouterProvider', function ($controllerProvider, $urlRouterProvider) {
        controllerProvider = $controllerProvider;
        // The states are known only after Config/GetAllRota answers.
        $urlRouterProvider.deferIntercept();
    }]);

    // POST to a JSON action; the licence statuses open the licence dialog.
    app.factory('api', ['$http', '$rootScope', function ($http, $rootScope) {
        return {
            post: function (url, data) {
                return $http.post(url, data || {}).then(function (r) {
                    var resposta = r.data || {};
                    if (resposta.Status === 1 || resposta.Status === -2)
                        $rootScope.$broadcast('licenca', resposta);
                    return resposta;
                }, function (r) {
                    return { Status: -1, Message: r.status + ' ' + (r.statusText || url) };
                });
            }
        };
    }]);

    app.controller('ShellController', ['$scope', '$state', '$stateRegistry', '$urlRouter', 'api',
        function ($scope, $state, $stateRegistry, $urlRouter, api) {
            var shell = this;
            shell.usuario = null;
            shell.rotas = [];
            shell.login = { login: '', chaveAcesso: '', manterConectado: false };
            shell.licenca = null;
            shell.menu = { modulos: [], modulo: null, principal: [], secundario: [], report: [] };

            $scope.$on('licenca', function (e, resposta) {
                shell.licenca = { status: resposta.Status, mensagem: resposta.Message, solicitacao: '', chave: '' };
            });

            function carregaRotas() {
                return api.post('/Config/GetAllRota').then(function (r) {
                    shell.rotas = r.Data || [];
                    shell.rotas.forEach(function (rota) {
                        if (!rota.Codigo || $stateRegistry.get(rota.Codigo)) return;
                        if (rota.Controlador) controllerProvider.register(rota.Controlador, TelaController);
                        $stateRegistry.register({
                            name: rota.Codigo,
                            url: rota.Url,
                            templateUrl: rota.UrlTemplate,
                            controller: rota.Controlador || TelaController
                        });
                    });
                    $urlRouter.listen();
                    $urlRouter.sync();
                });
            }

            function carregaMenus() {
                return api.post('/Config/GetAllNavegacaoModulo').then(function (r) {
                    shell.menu.modulos = r.Data || [];
                    if (shell.menu.modulos.length) shell.selecionaModulo(shell.menu.modulos[0]);
                });
            }

            shell.selecionaModulo = function (modulo) {
                shell.menu.modulo = modulo;
                ['Principal', 'Secundario', 'Report'].forEach(function (tipo) {
                    api.post('/Config/GetAllNavegacao' + tipo, { modulo: modulo.Modulo }).then(function (r) {
                        shell.menu[tipo.toLowerCase()] = r.Data || [];
                    });
                });
            };

            shell.abre = function (navegacao) {
                if (navegacao.Rota && $state.get(navegacao.Rota.Codigo)) $state.go(navegacao.Rota.Codigo);
            };

            function entrou(usuario) {
                shell.usuario = usuario;
                api.post('/Security/CheckLicenca').then(function (r) {
                    if (r.Status === -2 || r.Status === -1) shell.usuario = null;
                });
                carregaMenus();
            }

            shell.signIn = function () {
                shell.mensagem = null;
                api.post('/Security/SignIn', shell.login).then(function (r) {
                    if (r.Status === 0 || r.Status === 1) entrou(r.Data);
                    else shell.mensagem = r.Message;
                });
            };

            shell.signOut = function () {
                api.post('/Security/SignOut').then(function () { shell.usuario = null; });
            };

            shell.requestLicenca = function () {
                api.post('/Security/RequestLicenca').then(function (r) {
                    if (r.Status === 0) shell.licenca.solicitacao = r.Data;
                    else shell.licenca.mensagem = r.Message;
                });
            };

            shell.saveLicenca = function () {
                api.post('/Security/SaveLicenca', { licenca: shell.licenca.chave }).then(function (r) {
                    if (r.Status !== 0) { shell.licenca.mensagem = r.Message; return; }
                    api.post('/Security/CheckLicenca').then(function (c) {
                        if (c.Status === 0) shell.licenca = null;
                        else if (shell.licenca) shell.licenca.mensagem = c.Message;
                    });
                });
            };

            shell.fechaLicenca = function () { shell.licenca = null; };

            carregaRotas();
            api.post('/Security/GetIdentityInfo').then(function (r) {
                if (r.Status === 0 && r.Data) entrou(r.Data);
            });
        }]);

    // The generic screen controller: each partial calls inicia() with what its MVC controller offers
    // (the URLs of its JSON actions, written by Views/Shared/_Tela.cshtml).
    function TelaController($scope, $state, $stateParams, api) {
        $scope.lista = { chaves: '', itens: [], total: 0, pagina: 0, tamanho: 20, colunas: [] };
        $scope.item = null;

        function responde(r) {
            $scope.mensagem = r.Status === 0 ? null : r.Message;
            return r.Status === 0;
        }

        // The route of an action of this screen's controller (by its UrlTemplate), if there is one.
        $scope.rota = function (acao) {
            if (!$scope.tela) return null;
            var template = ('/' + $scope.tela.controlador + '/' + acao).toLowerCase();
            var rotas = ($scope.shell && $scope.shell.rotas) || [];
            for (var i = 0; i < rotas.length; i++)
                if ((rotas[i].UrlTemplate || '').toLowerCase() === template) return rotas[i];
            return null;
        };

        $scope.vai = function (acao, id) {
            var rota = $scope.rota(acao);
            if (rota) $state.go(rota.Codigo, { id: id });
        };

        $scope.escalares = function (item) {
            return Object.keys(item || {}).filter(function (k) {
                return k.charAt(0) !== '$' && (item[k] === null || typeof item[k] !== 'object');
            });
        };

        // The form's fields when the screen names none: the item's own values, by their JSON type.
        var campos = { lista: null, de: null };
        $scope.camposDe = function (item) {
            if (campos.de !== item) {
                campos.de = item;
                campos.lista = Object.keys(item || {}).filter(function (k) { return k.charAt(0) !== '$' && k !== 'ID' && k !== 'Deleted'; })
                    .map(function (k) { var v = item[k]; return { nome: k, forma: v === null ? 'text' : typeof v === 'object' ? 'object' : typeof v }; });
            }
            return campos.lista;
        };

        $scope.texto = function (valor) {
            if (valor === null || valor === undefined) return '';
            if (angular.isArray(valor)) return valor.length + ' item(ns)';
            if (typeof valor === 'object') return valor.Nome || valor.Codigo || valor.Descricao || valor.RazaoSocial || '';
            return String(valor);
        };

        $scope.pesquisa = function (pagina) {
            var lista = $scope.lista, acoes = $scope.tela.acoes;
            lista.pagina = Math.max(0, pagina || 0);
            var filtro = angular.extend({ chaves: lista.chaves, sortExpression: null, skip: lista.pagina * lista.tamanho, take: lista.tamanho }, $scope.tela.parametros);
            api.post(acoes.getAll, filtro).then(function (r) {
                if (!responde(r)) return;
                lista.itens = r.Data || [];
                if (!acoes.count) lista.total = lista.itens.length;
                var colunas = lista.itens.length ? $scope.escalares(lista.itens[0]).filter(function (k) { return k !== 'ID' && k !== 'Deleted'; }) : [];
                ['Nome', 'Codigo'].forEach(function (k) { var i = colunas.indexOf(k); if (i > 0) { colunas.splice(i, 1); colunas.unshift(k); } });
                lista.colunas = colunas.slice(0, 8);
            });
            if (acoes.count)
                api.post(acoes.count, filtro).then(function (r) { if (r.Status === 0) lista.total = r.Data; });
        };

        $scope.carrega = function () {
            var acoes = $scope.tela.acoes;
            if ($scope.tela.modo === 'config') {
                api.post(acoes.get, { rebuild: false }).then(function (r) { if (responde(r)) $scope.item = r.Data; });
            } else if ($scope.tela.modo === 'novo') {
                if (!acoes.prepareNew) { $scope.item = {}; return; }
                api.post(acoes.prepareNew).then(function (r) { if (responde(r)) $scope.item = r.Data || {}; });
            } else if ($stateParams.id && acoes.get) {
                api.post(acoes.get, { id: $stateParams.id }).then(function (r) { if (responde(r)) $scope.item = r.Data; });
            }
        };

        $scope.prepara = function () {
            api.post($scope.tela.acoes.prepare, { item: $scope.item }).then(function (r) { if (responde(r)) $scope.item = r.Data; });
        };

        $scope.salva = function () {
            api.post($scope.tela.acoes.save, { item: $scope.item }).then(function (r) {
                if (!responde(r)) return;
                if ($scope.tela.modo === 'config') { $scope.carrega(); return; }
                $scope.item = r.Data;
                $scope.mensagem = r.Message;
                if ($scope.rota('Detail')) $scope.vai('Detail', r.Data && r.Data.ID);
            });
        };

        $scope.remove = function (item) {
            if (!window.confirm('Excluir o registro?')) return;
            api.post($scope.tela.acoes.delete, { id: item.ID }).then(function (r) {
                if (!responde(r)) return;
                if ($scope.tela.modo === 'lista') $scope.pesquisa($scope.lista.pagina);
                else if ($scope.rota('Index')) $scope.vai('Index');
            });
        };

        // A JSON action of the screen's own (e.g. GenerateNotaFiscal, ConferirItem); reloads the item after it.
        $scope.executa = function (url, parametros) {
            api.post(url, parametros).then(function (r) {
                if (responde(r)) { $scope.mensagem = r.Message; $scope.carrega(); }
            });
        };

        $scope.copia = angular.copy;
        $scope.hoje = new Date();

        // The values the form edits: the item, or one of its sections (the Config screens).
        $scope.objeto = function () {
            return $scope.item && $scope.tela.secao ? $scope.item[$scope.tela.secao] : $scope.item;
        };

        $scope.inicia = function (tela) {
            $scope.tela = tela;
            if (tela.modo === 'lista' && tela.acoes.getAll) $scope.pesquisa(0);
            if (['detalhe', 'edicao', 'novo', 'config'].indexOf(tela.modo) >= 0) $scope.carrega();
        };
    }
    TelaController.$inject = ['$scope', '$state', '$stateParams', 'api'];
    app.controller('TelaController', TelaController);

    // <table tabela="/ReportFinanceiro/GetResumoReceber" parametros="{...}"></table>: the rows (or the
    // one object) a JSON action answers, with a column for each of their own values.
    app.directive('tabela', ['api', function (api) {
        return {
            restrict: 'A',
            scope: true,
            template: '<tr><th ng-repeat="c in colunas">{{c}}</th></tr>' +
                '<tr ng-repeat="l in linhas"><td ng-repeat="c in colunas">{{l[c]}}</td></tr>' +
                '<tr ng-if="mensagem"><td class="mensagem">{{mensagem}}</td></tr>',
            link: function (scope, element, attrs) {
                function consulta() {
                    api.post(attrs.tabela, scope.$eval(attrs.parametros) || {}).then(function (r) {
                        scope.mensagem = r.Status === 0 ? null : r.Message;
                        var dados = r.Status === 0 ? r.Data : null;
                        scope.linhas = angular.isArray(dados) ? dados : (dados !== null && typeof dados === 'object' ? [dados] : []);
                        scope.colunas = scope.linhas.length ? Object.keys(scope.linhas[0]).filter(function (k) {
                            var v = scope.linhas[0][k];
                            return k.charAt(0) !== '$' && (v === null || typeof v !== 'object');
                        }) : [];
                    });
                }
                if (attrs.parametros) scope.$watch(attrs.parametros, consulta, true);
                else consulta();
            }
        };
    }]);

    // <div grafico="/ReportFinanceiro/GetChartEvolucaoPorMes" parametros="{...}" titulo="..."></div>:
    // the series of a chart action (HighCharts.Serie: name, type, data as [key, value], color, visible).
    app.directive('grafico', ['api', function (api) {
        return {
            restrict: 'A',
            link: function (scope, element, attrs) {
                function desenha() {
                    api.post(attrs.grafico, scope.$eval(attrs.parametros) || {}).then(function (r) {
                        if (r.Status !== 0) { element.text(r.Message || ''); return; }
                        Highcharts.chart(element[0], {
                            title: { text: attrs.titulo || null },
                            xAxis: { type: 'category' },
                            yAxis: { title: { text: null } },
                            credits: { enabled: false },
                            accessibility: { enabled: false },
                            series: r.Data || []
                        });
                    });
                }
                if (attrs.parametros) scope.$watch(attrs.parametros, desenha, true);
                else desenha();
            }
        };
    }]);
})();
