/*
 * Manages tasks that form a parent/child tree, where each task points to its parent through
 * TarefaPai. Reads and writes go through one data-layer Tarefa object. Single lookups load a task
 * with one level of children. Tree lookups walk up to the root and then fill in every level below
 * it, ordered by Codigo. Save runs Prepare and Validate, stores the task, then reloads it through
 * Get so the caller gets the full, refreshed task.
 */
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;
using data = ralmelio.data;

namespace ralmelio.biz
{
    public class Tarefa : BaseObject
    {
        private data.Tarefa _data;

        public override System.Guid Credentials
        {
            get { return _data.Credentials; }
            set { _data.Credentials = value; }
        }

        public Tarefa(data.Tarefa data)
        {
            _data = data;
        }

        public Tarefa() : this(new data.Tarefa())
        {

        }

        /// <summary>
        /// Returns null when no task has this id; otherwise it calls GetFlags on the task and loads
        /// its direct children.
        /// </summary>
        public entities.Tarefa Get(System.Guid id)
        {
            var item = _data.Get(id);
            if (item != null)
            {
                GetFlags(item);

                // Loads only one level of children and does not sort them, unlike FillChildren.
                item.SubTarefas = _data.GetAll(filtro: new entities.Tarefa() { TarefaPai = new entities.Tarefa() { ID = item.ID } });
            }
            return item;
        }

        /// <summary>
        /// With no arguments, it returns the first 20 rows: skip 0, take 20.
        /// </summary>
        public List<entities.Tarefa> GetAll(string chaves = null, entities.Tarefa filtro = null, entities.Tarefa filtroDe = null, entities.Tarefa filtroAte = null, List<entities.Tarefa> filtroEm = null, string sortExpression = null, int skip = 0, int take = 20)
        {
            List<entities.Tarefa> itens = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
            return itens;
        }
        /// <summary>
        /// Takes the same filters as GetAll but has no paging, so it counts every match.
        /// </summary>
        public int Count(string chaves, entities.Tarefa filtro, entities.Tarefa filtroDe, entities.Tarefa filtroAte, List<entities.Tarefa> filtroEm)
        {
            int count = _data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
            return count;
        }

        /// <summary>
        /// For example, with A containing B and B containing C, GetFullTree(C) finds root A, fills
        /// B under A and C under B, and marks C as Selected. When id is the root itself, nothing is
        /// marked, because only children are checked.
        /// </summary>
        public entities.Tarefa GetFullTree(System.Guid id)
        {
            var item = GetRoot(id);

            FillChildren(item, recursive: true, selectedID: id);

            return item;
        }

        /// <summary>
        /// Runs one query per ancestor, climbing until it reaches a task with no parent ID. Returns
        /// null if id is not found, or if a parent in the chain is missing. The parent links must
        /// end in a root for the loop to stop.
        /// </summary>
        public entities.Tarefa GetRoot(System.Guid id)
        {
            var item = _data.GetAll(filtro: new entities.Tarefa() { ID = id })?.FirstOrDefault();

            while ((item?.TarefaPai?.ID).ToHasValue())
            {
                item = _data.GetAll(filtro: new entities.Tarefa() { ID = item.TarefaPai.ID })?.FirstOrDefault();
            }

            return item;
        }

        /// <summary>
        /// A null item does nothing. Each node costs one query, and the tree is filled depth first.
        /// </summary>
        public void FillChildren(entities.Tarefa item, System.Guid? selectedID = null, bool recursive = true)
        {
            if (item != null)
            {
                // If the data layer returns null, SubTarefas stays null and the recursion below is
                // skipped.
                item.SubTarefas = _data
                    .GetAll(filtro: new entities.Tarefa() { TarefaPai = new entities.Tarefa { ID = item.ID } })
                    ?.OrderBy(a => a.Codigo)
                    .ToList();

                if (recursive && item.SubTarefas != null)
                {
                    foreach (var child in item.SubTarefas)
                    {
                        // Only children are compared with selectedID, so the node first passed in
                        // is never marked.
                        if (child.ID == selectedID)
                            child.Selected = true;

                        FillChildren(child, selectedID, recursive: true);
                    }
                }
            }
        }

        /// <summary>
        /// Sets defaults so a new task starts active, with empty name and code and zero planned
        /// hours.
        /// </summary>
        public entities.Tarefa PrepareNew()
        {
            var item = new entities.Tarefa()
            {
                ID = System.Guid.NewGuid(),

                Nome = string.Empty,
                Codigo = string.Empty,
                Ativo = true,
                HorasPrevistas = 0

            };

            return item;
        }

        public void Validate(entities.Tarefa item)
        {
            // Prepare passes a null item through unchanged, so this check is what rejects a null
            // task in Save.
            if (item == null)
                throw new System.BusinessException("Nenhuma tarefa foi informada para a sua preparação.");


        }

        public entities.Tarefa Prepare(entities.Tarefa item)
        {
            return item;
        }

        public entities.Tarefa Save(entities.Tarefa item)
        {
            // Order matters: Prepare may adjust the item before Validate checks it.
            item = Prepare(item);
            Validate(item);
            item = _data.Save(item);

            // Reloads the task so the returned object has GetFlags applied and its direct children
            // filled in.
            item = Get(item.ID);
            return item;
        }

        public void Delete(System.Guid id)
        {
            _data.Delete(id);
        }

        /// <summary>
        /// Passes the aggregate expressions, grouping and ordering straight to the data layer; it
        /// returns one dictionary per result row.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(string chaves = null, entities.Tarefa filtro = null, entities.Tarefa filtroDe = null, entities.Tarefa filtroAte = null, List<entities.Tarefa> filtroEm = null, string[] expressoes = null, string[] agrupamentos = null, string[] ordem = null)
        {
            var totais = _data.GroupAll(chaves, filtro, filtroDe, filtroAte, filtroEm, expressoes, agrupamentos, ordem);
            return totais;
        }
    }
}
