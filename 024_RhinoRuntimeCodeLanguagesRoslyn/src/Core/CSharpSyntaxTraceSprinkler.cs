/*
 * Rewrites a C# syntax tree so that the compiled snippet reports its own progress. Before each
 * statement that carries a "line" annotation it inserts a call to `<endpoint>.Trace`, passing the
 * snippet id, the snippet URI, the line, an ExecEvent value and a Scope of the names and values
 * visible at that point. Sprinkle runs the pre-processor and then visits the tree. The Visit
 * overrides push a variable set on _locals for each method, lambda, loop, block or clause, the
 * Collect helpers add declared names to the innermost set, and ComposeTraceCall flattens every
 * open set into the Scope argument. Function bodies are also wrapped in a try/catch that reports
 * the exception through TraceCatch and rethrows it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Formatting;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages.Roslyn.Utilities;

namespace Rhino.Runtime.Code.Languages.Roslyn.Core
{
    /// <summary>
    /// Walks the current syntax tree of a code snippet and injects tracing calls.
    /// </summary>
    internal sealed class CSharpSyntaxTraceSprinkler : CSharpSyntaxRewriter
    {
        /// <summary>
        /// Kind is stored beside each name but plays no part in equality. InjectedCodeParam marks
        /// auto-declared code inputs or outputs. IsPatternExpression marks names that
        /// VisitIfStatement drops from its scope once the then-branch has been converted.
        /// </summary>
        enum VariableKind
        {
            Variable,
            InjectedCodeParam,
            IsPatternExpression,
        }

        /// <summary>
        /// A traced name. Equality and hashing use Name alone, so a HashSet&lt;Variable&gt; holds
        /// one entry per name whatever its kind, and a name shadowed in an inner scope is reported
        /// once. Names of the form `x{T}` stand for out parameters not yet assigned; see
        /// CollectDefaultVariable.
        /// </summary>
        class Variable : IEquatable<Variable>
        {
            /// <summary>
            /// Shared entry for `this`. It is seeded into instance method scopes so that every
            /// trace in such a body emits `new ("this", this)`.
            /// </summary>
            static public Variable This { get; } = new Variable("this", VariableKind.Variable);

            public readonly string Name;
            public readonly VariableKind Kind;

            public Variable(string name, VariableKind kind)
            {
                // An empty name would turn into `new ("", )` in the generated scope array, which
                // cannot compile, so it is rejected here. Callers avoid tokens without text, such
                // as the missing identifier of `catch (Exception)`.
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentNullException("name");
                }

                Name = name;
                Kind = kind;
            }

            public override string ToString()
            {
                return Name;
            }

            public bool Equals(Variable other)
            {
                return Name == other.Name;
            }

            public override int GetHashCode()
            {
                return Name.GetHashCode();
            }
        }

        /// <summary>
        /// Names the exception variable of the generated catch clause and is also the argument
        /// passed to TraceCatch, so both places must use this same string.
        /// </summary>
        const string EXCEPTION_VARNAME = "__roslynex__";

        /// <summary>
        /// Captures the text between the first `{` and the last `}` of a default-variable name. For
        /// `items{List&lt;int&gt;}` the `type` group is `List&lt;int&gt;`.
        /// </summary>
        static readonly Regex s_initFinder = new Regex(@"\{(?<type>.+)\}");
        /// <summary>
        /// Checked against method modifiers in VisitMethodDeclaration to decide whether `this` goes
        /// into the method's scope.
        /// </summary>
        static SyntaxToken s_staticToken = SyntaxFactory.Token(SyntaxKind.StaticKeyword);

        readonly SyntaxTree _tree;
        readonly string _id;
        readonly string _filePath;
        readonly string _traceCallFormat;
        readonly string _traceCallScopeFormat;
        readonly string _traceCatchCallFormat;
        /// <summary>
        /// Code inputs and outputs together. Only those with AutoDeclare set are reported, and only
        /// while globals are being reported.
        /// </summary>
        readonly HashSet<Param> _params = new HashSet<Param>();
        /// <summary>
        /// Variables declared by top-level statements. PeekVars uses this set whenever no scope is
        /// pushed, and ComposeTraceCall adds it when globals are reported.
        /// </summary>
        readonly HashSet<Variable> _globalScope = new HashSet<Variable>();
        /// <summary>
        /// One set per open method, lambda, loop, block, clause or switch section. Every push in a
        /// visitor is matched by a pop before the visitor returns, and ComposeTraceCall reports the
        /// union of all sets on the stack.
        /// </summary>
        readonly Stack<HashSet<Variable>> _locals = new Stack<HashSet<Variable>>();
        /// <summary>
        /// True while a top-level statement is being rewritten, so traces emitted there also carry
        /// globals and auto-declared params.
        /// </summary>
        bool _reportGlobals;

        /// <summary>
        /// base(false) tells CSharpSyntaxRewriter not to descend into structured trivia such as
        /// directives and documentation comments.
        /// </summary>
        CSharpSyntaxTraceSprinkler(SyntaxTree tree, ICode code, string traceEndpoint)
            : base(false)
        {
            _tree = tree;

            _id = code.Id.ToString();
            _filePath = code.Uri.ToString();

            // Format slots are {0} snippet id, {1} snippet URI, {2} line number, {3} the ExecEvent
            // as an int and {4} the `new <endpoint>.Scope(...)` expression built in
            // ComposeTraceCall. The id and URI land inside verbatim literals, and the trailing
            // newline stays as trivia of the parsed statement.
            _traceCallFormat = traceEndpoint + ".Trace(new System.Guid(@\"{0}\"), new System.Uri(@\"{1}\"), {2}, {3}, {4});\n";
            _traceCallScopeFormat = traceEndpoint + ".Scope";
            _traceCatchCallFormat = traceEndpoint + ".TraceCatch(new System.Guid(@\"{0}\"), new System.Uri(@\"{1}\"), {2});\n";

            // Inputs and outputs are merged into one set; ComposeTraceCall later reads Name and
            // AutoDeclare from each entry.
            foreach (var param in code.Inputs)
            {
                _params.Add(param);
            }
            foreach (var param in code.Outputs)
            {
                _params.Add(param);
            }
        }

        /// <summary>
        /// Static method on CSharpSyntaxTraceSprinkler for generating a Sprinkled SyntaxTree
        /// </summary>
        /// <param name="tree">Syntax tree to be 'sprinkled'</param>
        /// <param name="code">Code snippet containing the syntax tree in question</param>
        /// <param name="traceEndpoint">The static class name that will translate the TraceCalls to the execution domain</param>
        /// <returns></returns>
        static public SyntaxTree Sprinkle(SyntaxTree tree, ICode code, string traceEndpoint)
        {
            // Builds a fresh sprinkler for each call, so the scope sets start empty.
            return new CSharpSyntaxTraceSprinkler(tree, code, traceEndpoint).Sprinkle();
        }

        /// <summary>
        /// Instance method for generating a Sprinkled SyntaxTree
        /// </summary>
        /// <returns></returns>
        public SyntaxTree Sprinkle()
        {
            // The trace composers read "line" annotations from the nodes of this processed root; a
            // node without one gets no trace.
            CompilationUnitSyntax processed_tree_root = (CompilationUnitSyntax)CSharpSyntaxPreProcessor.ProcessTree(_tree);
            var transformed_tree_root = Visit(processed_tree_root) as CompilationUnitSyntax;

            // Reparse processed/visited syntax tree so that all positions are correct
            var ret = SyntaxFactory.SyntaxTree(transformed_tree_root);

            return ret;
        }

        // Nodes in file
        public override SyntaxNode VisitCompilationUnit(CompilationUnitSyntax node)
        {
            // The base visit first rewrites every member and global statement, each global going
            // through VisitGlobalStatement. The loop below then adds one trace in front of each
            // top-level statement of the rewritten tree.
            node = base.VisitCompilationUnit(node) as CompilationUnitSyntax;

            // Only direct children of the unit are taken, so statements inside namespaces or types
            // are not treated as globals.
            var globals = node.ChildNodes().OfType<GlobalStatementSyntax>();
            if (globals.Any())
            {
                // During the base visit, top-level declarations were collected into _globalScope
                // through PeekVars. The set is rebuilt here in statement order so that each
                // top-level trace lists only globals declared by earlier statements. Example: for
                // `int a = 1; Print(a);` the trace before the first statement lists no declared
                // globals, and the trace before the second lists a.
                _globalScope.Clear();
                _reportGlobals = true;
                // Tracking lets each original global be found again after earlier replacements
                // have produced a new tree.
                SyntaxNode tracked = node.TrackNodes(globals);
                foreach (GlobalStatementSyntax globalNode in globals)
                {
                    // Skip function definitions and blocks as they handle locals on their own.
                    StatementSyntax statement = globalNode.Statement;
                    // Local functions, try, do and block statements get no top-level trace. They
                    // also add nothing to _globalScope, because the continue skips the collection
                    // step at the end of the loop.
                    if (statement is LocalFunctionStatementSyntax)
                        continue;
                    if (statement is TryStatementSyntax)
                        continue; // calls to TraceCatch are added on nested catch calls so skip it here
                    if (statement is DoStatementSyntax)
                        continue; // calls to TraceCatch are added on nested loops so skip it here
                    if (statement is BlockSyntax)
                        continue; // blocks handle scopes normally

                    var currentGlobalNode = tracked.GetCurrentNode<GlobalStatementSyntax>(globalNode);
                    if (currentGlobalNode == null)
                    {
                        Debug.Fail("This should never happen unless we can't track globals or they're altered elsewhere.");
                        continue;
                    }

                    // Any effects from subsequent operations must be taken into account.
                    StatementSyntax initialTrace = ComposeTraceStatement(currentGlobalNode);
                    if (initialTrace != null)
                    {
                        // Replacing one node with two global statements puts the trace directly in
                        // front of the statement; the statement's leading trivia is dropped.
                        tracked = tracked.ReplaceNode(currentGlobalNode, new GlobalStatementSyntax[]
                        {
                            SyntaxFactory.GlobalStatement(initialTrace),
                            currentGlobalNode.WithoutLeadingTrivia(),
                        });
                    }
                    // Any additions to scope must come AFTER processing the global statement.
                    CollectVariables(currentGlobalNode, _globalScope);
                }
                return tracked;
            }
            return node;
        }

        public override SyntaxNode VisitGlobalStatement(GlobalStatementSyntax node)
        {
            _reportGlobals = true; // any global scope variable must be reported from this point on.
            node = base.VisitGlobalStatement(node) as GlobalStatementSyntax;
            // Reset here so that class members visited later in the unit trace only their own
            // locals.
            _reportGlobals = false;
            return node;
        }

        /// <summary>
        /// Keeps only whitespace and end-of-line trivia. Returning default gives a trivia of kind
        /// None, which the rewriter's list visiting leaves out, so comments and directives vanish
        /// from the rewritten code.
        /// </summary>
        public override SyntaxTrivia VisitTrivia(SyntaxTrivia trivia)
        {
            var kind = trivia.Kind();
            if (kind == SyntaxKind.EndOfLineTrivia ||
                kind == SyntaxKind.WhitespaceTrivia)
            {
                return trivia;
            }
            return default;
        }

        /// <summary>
        /// Filters only the node's own leading and trailing trivia through VisitList. It does not
        /// visit child nodes, so anything the caller has not already rewritten stays as it is.
        /// </summary>
        SyntaxNode VisitTrivia(SyntaxNode node)
        {
            var ret = node;
            if (ret.HasLeadingTrivia)
            {
                ret = ret.WithLeadingTrivia(VisitList(ret.GetLeadingTrivia()));
            }
            if (node.HasTrailingTrivia)
            {
                ret = ret.WithTrailingTrivia(VisitList(ret.GetTrailingTrivia()));
            }
            return ret;
        }

        public override SyntaxNode VisitConstructorDeclaration(ConstructorDeclarationSyntax node)
        {
            // Parameters go into a fresh scope so that the Begin trace and every trace in the body
            // report them. Only a block Body is converted; an expression-bodied constructor keeps
            // no traces.
            _locals.Push(new HashSet<Variable>());
            // collect arguments
            CollectVariables(node.ParameterList, PeekVars());

            var statements = node.Body;
            if (statements != null)
            {
                // withReturn true appends an End trace after the last statement, unless that
                // statement is a return.
                var stmts = ConvertFunctionStatementsToBlock(node, statements.Statements, true);
                node = node.WithBody(stmts);
            }
            _locals.Pop();

            // VisitTrivia handles handing off execution to base, don't call it directly
            return VisitTrivia(node);
        }

        public override SyntaxNode VisitLocalFunctionStatement(LocalFunctionStatementSyntax node)
        {
            _locals.Push(new HashSet<Variable>());
            // collect arguments
            CollectVariables(node.ParameterList, PeekVars());

            var statementBlock = node.Body;
            if (statementBlock != null)
            {
                var stmts = ConvertFunctionStatementsToBlock(node, statementBlock.Statements, true);
                node = node.WithBody(stmts);
            }
            else if (node.ExpressionBody is not null)
            {
                // An expression body becomes a block. A void function keeps the expression as a
                // statement and any other function returns it. Example: `int Twice(int x) => x *
                // 2;` becomes `{ try { Begin; Step; End; return x * 2; } catch ... }`.
                var withReturn = !(node.ReturnType is PredefinedTypeSyntax predefined && predefined.Keyword.IsKind(SyntaxKind.VoidKeyword));
                var stmts = ConvertFunctionExpressionToBlock(node, node.ExpressionBody, isVoid: !withReturn, withReturn: true);
                node = node.WithExpressionBody(null).WithBody(stmts);
            }
            _locals.Pop();

            // VisitTrivia handles handing off execution to base, don't call it directly
            return VisitTrivia(node);
        }

        public override SyntaxNode VisitMethodDeclaration(MethodDeclarationSyntax node)
        {
            var members = new HashSet<Variable>();
            // Unless the modifier list contains s_staticToken, the scope starts with `this`, so
            // every trace in the body reports the instance.
            if (!node.Modifiers.Contains(s_staticToken))
            {
                members.Add(Variable.This); // `this` is unavailable in static members so exclude it outright.
            }

            _locals.Push(members);

            // collect arguments
            CollectVariables(node.ParameterList, PeekVars());

            var statements = node.Body;
            if (statements != null)
            {
                var stmts = ConvertFunctionStatementsToBlock(node, statements.Statements, true);
                node = node.WithBody(stmts);
            }
            else if (node.ExpressionBody is not null)
            {
                var withReturn = !(node.ReturnType is PredefinedTypeSyntax predefined && predefined.Keyword.IsKind(SyntaxKind.VoidKeyword));
                var stmts = ConvertFunctionExpressionToBlock(node, node.ExpressionBody, isVoid: !withReturn, withReturn: true);
                // The semicolon after `=> expr` is replaced by a None token, because a block body
                // has no terminating semicolon.
                node = node.WithExpressionBody(null).WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.None)).WithBody(stmts);
            }
            _locals.Pop();

            // VisitTrivia handles handing off execution to base, don't call it directly.
            return VisitTrivia(node);
        }

        //---------------------------------------------------------
        // Lambda functions need to be checked for BlockSyntax/ExpressionSyntax
        public override SyntaxNode VisitSimpleLambdaExpression(SimpleLambdaExpressionSyntax node)
        {
            // Only the single parameter is added. A block body gets a Begin trace and a try/catch
            // but no End trace after its last statement, since withReturn is false. An expression
            // body is kept unchanged.
            _locals.Push(new HashSet<Variable>());
            // collect arguments
            CollectVariable(node.Parameter.Identifier, VariableKind.Variable, PeekVars());

            var nodeBlock = node.Body as BlockSyntax;
            if (nodeBlock != null)
            {
                var statements = ConvertFunctionStatementsToBlock(node, nodeBlock.Statements, false);
                node = node.WithBody(statements);
            }

            _locals.Pop();

            // VisitTrivia handles handing off execution to base, don't call it directly
            return VisitTrivia(node);
        }

        //---------------------------------------------------------
        // Conditional Statements
        public override SyntaxNode VisitIfStatement(IfStatementSyntax node)
        {
            // The condition's names go into this statement's own scope: out variables of an
            // invocation, a declaration pattern's name, or the tested identifier of an `is`
            // pattern. They then show up in the traces of the then-branch.
            var scope = new HashSet<Variable>();
            _locals.Push(scope);

            CollectVariables(node.Condition, PeekVars());
            // Visiting the condition after collection also rewrites and collects nested
            // invocations and assignments; a repeated name is ignored by the set.
            var visitedExpr = (ExpressionSyntax)Visit(node.Condition);
            node = node.WithCondition(visitedExpr);

            BlockSyntax ifBlock = node.Statement as BlockSyntax;
            if (ifBlock != null)
            {
                // A block then-branch goes through VisitBlock, which pushes its own scope. A
                // single statement is wrapped by ConvertStatementToBlock and shares this scope.
                BlockSyntax newIfBlock = (BlockSyntax)VisitBlock(ifBlock);
                node = node.WithStatement(newIfBlock);
            }
            else
            {
                // NOTE: Turn into a block since all children are now required to be a StatementBlock
                //       due to how TraceSprinkling works.
                BlockSyntax newIfBlock = ConvertStatementToBlock(node.Statement);
                node = node.WithStatement(newIfBlock);
            }

            // Remove local variables scoped to this statement
            foreach (var v in scope.Where(lv => lv.Kind == VariableKind.IsPatternExpression).ToArray())
            {
                // ToArray copies the matches first, because removing from a HashSet while
                // enumerating it throws. Only IsPatternExpression entries go; names collected as
                // plain variables, such as declaration-pattern names, stay visible in the else
                // branch.
                scope.Remove(v);
            }

            ElseClauseSyntax elseClause = node.Else;
            if (elseClause != null)
            {
                // NOTE: Turn into a block since all children are now required to be a StatementBlock
                //       due to how TraceSprinkling works.
                elseClause = (ElseClauseSyntax)VisitElseClause(elseClause);
                // An `else if` chain recurses into VisitIfStatement through VisitElseClause, and a
                // non-block else statement is wrapped into a traced block there.
                node = node.WithElse(elseClause);
            }

            _locals.Pop();

            // VisitTrivia handles handing off execution to base, don't call it directly
            return VisitTrivia(node);
        }

        public override SyntaxNode VisitElseClause(ElseClauseSyntax node)
        {
            // The base visit rewrites the else statement before any wrapping. An `else if` is
            // handled by VisitIfStatement at this point.
            node = base.VisitElseClause(node) as ElseClauseSyntax;

            if (!(node.Statement is BlockSyntax))
            {
                var newElementBlock = ConvertStatementToBlock(node.Statement);
                node = node.WithStatement(newElementBlock);
            }
            return node;
        }

        //---------------------------------------------------------
        // Loop Statements
        public override SyntaxNode VisitForStatement(ForStatementSyntax node)
        {
            // The loop's own scope holds the declared loop variables, only those with an
            // initializer, so the trace at the top of the body reports them on every iteration.
            // Example: `for (int i = 0; i < n; i++) Sum(i);` gets a body holding the loop trace,
            // the trace of `Sum(i);` and the call itself.
            _locals.Push(new HashSet<Variable>());
            // Walk this node, as it may declare a local variable
            CollectVariables(node.Declaration, PeekVars());

            // Composed before the body is converted, so locals that the body declares are not part
            // of this trace.
            var statement = ComposeTraceStatement(node);
            var nodeBlock = ConvertStatementToBlock(node.Statement);

            var statements = new List<StatementSyntax>() { statement };
            foreach (var s in nodeBlock.Statements)
            {
                statements.Add(s);
            }

            // The scope is popped only after the body has been converted, so body traces still see
            // the loop variables. This method leaves the condition and incrementors unvisited.
            _locals.Pop();
            node = node.WithStatement(SyntaxFactory.Block(statements));

            // VisitTrivia handles handing off execution to base, don't call it directly
            return VisitTrivia(node);
        }

        public override SyntaxNode VisitForEachStatement(ForEachStatementSyntax node)
        {
            // The iteration variable is added to the loop scope, so the trace at the top of each
            // iteration reports its current value.
            _locals.Push(new HashSet<Variable>());
            // Walk this node, as it may declare a local variable
            CollectVariable(node.Identifier, VariableKind.Variable, PeekVars());

            var statement = ComposeTraceStatement(node);
            var nodeBlock = ConvertStatementToBlock(node.Statement);

            var statements = new List<StatementSyntax>() { statement };
            foreach (var s in nodeBlock.Statements)
            {
                statements.Add(s);
            }

            _locals.Pop();
            node = node.WithStatement(SyntaxFactory.Block(statements));

            // VisitTrivia handles handing off execution to base, don't call it directly
            return VisitTrivia(node);
        }

        public override SyntaxNode VisitWhileStatement(WhileStatementSyntax node)
        {
            // Names that the condition introduces go into the loop scope and are reported by the
            // trace at the top of the body. For example, `item` in `while (reader.TryRead(out var
            // item))` is reported there.
            _locals.Push(new HashSet<Variable>());
            // Walk this node, as it may declare a local variable
            CollectVariables(node.Condition, PeekVars());

            var statement = ComposeTraceStatement(node);
            var nodeBlock = ConvertStatementToBlock(node.Statement);

            var statements = new List<StatementSyntax>() { statement };
            foreach (var s in nodeBlock.Statements)
            {
                statements.Add(s);
            }

            _locals.Pop();
            node = node.WithStatement(SyntaxFactory.Block(statements));

            // VisitTrivia handles handing off execution to base, don't call it directly
            return VisitTrivia(node);
        }

        /// <summary>
        /// Here the trace goes after the body statements, so it runs once at the end of each
        /// iteration. It is composed before the body is converted and therefore omits locals
        /// declared in the body.
        /// </summary>
        public override SyntaxNode VisitDoStatement(DoStatementSyntax node)
        {
            _locals.Push(new HashSet<Variable>());
            // Names the condition declares are not in scope in the body, where the trace goes, so
            // the condition is not walked.

            var statement = ComposeTraceStatement(node);
            var nodeBlock = ConvertStatementToBlock(node.Statement);

            var statements = new List<StatementSyntax>();

            foreach (var s in nodeBlock.Statements)
            {
                statements.Add(s);
            }

            statements.Add(statement);

            _locals.Pop();
            node = node.WithStatement(SyntaxFactory.Block(statements));

            // VisitTrivia handles handing off execution to base, don't call it directly
            return VisitTrivia(node);
        }

        //---------------------------------------------------------
        // Try statements
        public override SyntaxNode VisitUsingStatement(UsingStatementSyntax node)
        {
            // Resources declared in the header are collected before the base visit, so traces
            // inside a block body report them. A non-block body is then wrapped into a traced
            // block.
            _locals.Push(new HashSet<Variable>());
            // Walk this node, as it may declare a local variable
            CollectVariables(node.Declaration, PeekVars());
            node = base.VisitUsingStatement(node) as UsingStatementSyntax;
            if (!(node.Statement is BlockSyntax))
            {
                var newUsingBlock = ConvertStatementToBlock(node.Statement);
                node = node.WithStatement(newUsingBlock);
            }
            _locals.Pop();
            return node;
        }

        /// <summary>
        /// The exception variable is added only when the declaration names one, because a token
        /// without text would make the Variable constructor throw. The base visit then rewrites the
        /// filter and the block within this scope.
        /// </summary>
        public override SyntaxNode VisitCatchClause(CatchClauseSyntax node)
        {
            // catch filters may locally declare variables from the expression handled by declaration
            _locals.Push(new HashSet<Variable>());

            // some catch clauses don't declare a specific exception
            if (node.Declaration != null && !node.Declaration.Identifier.IsKind(SyntaxKind.None))
                CollectVariable(node.Declaration.Identifier, VariableKind.Variable, PeekVars());

            node = base.VisitCatchClause(node) as CatchClauseSyntax;

            _locals.Pop();
            return node;
        }

        //---------------------------------------------------------
        // Switch statements
        public override SyntaxNode VisitSwitchSection(SwitchSectionSyntax node)
        {
            // we don't visit all parts of switch sections (see below),
            // so push & pop a new scope here for any local declarations.
            _locals.Push(new HashSet<Variable>());
            // Statements are converted directly, each getting a Step trace and none an End trace.
            // Labels, pattern labels included, are not visited, so names they declare are not
            // collected.
            node = node.WithStatements(ConvertStatements(node.Statements, false));
            _locals.Pop();

            // VisitTrivia handles handing off execution to base, don't call it directly
            return VisitTrivia(node);
        }

        //---------------------------------------------------------
        // Constrainted type statements
        public override SyntaxNode VisitFixedStatement(FixedStatementSyntax node)
        {
            // Pinned declarations are collected before the base visit, so traces in the body
            // report them. A non-block body is then wrapped into a traced block.
            _locals.Push(new HashSet<Variable>());
            // Walk this node, as it may declare a local variable
            CollectVariables(node.Declaration, PeekVars());

            node = base.VisitFixedStatement(node) as FixedStatementSyntax;
            if (!(node.Statement is BlockSyntax))
            {
                var newFixedBlock = ConvertStatementToBlock(node.Statement);
                node = node.WithStatement(newFixedBlock);
            }

            _locals.Pop();
            return node;
        }

        //---------------------------------------------------------
        // Block statements
        public override SyntaxNode VisitBlock(BlockSyntax node)
        {
            // A nested block gets its own scope, so names declared inside stop being reported once
            // the block ends. Its statements are traced one by one, and the block itself gets no
            // trace.
            _locals.Push(new HashSet<Variable>());
            node = ConvertStatementsToBlock(node.Statements);
            _locals.Pop();

            // VisitTrivia handles handing off execution to base, don't call it directly
            return VisitTrivia(node);
        }

        //---------------------------------------------------------
        // Local variable statements/ Assignment Expressions
        public override SyntaxNode VisitLocalDeclarationStatement(LocalDeclarationStatementSyntax node)
        {
            // Initializers are visited before the declared names are collected, and
            // ConvertStatement composes its Step trace before visiting. A declaration's own trace
            // therefore never lists the variables it declares; they first appear in the next
            // statement's trace.
            node = base.VisitLocalDeclarationStatement(node) as LocalDeclarationStatementSyntax;

            CollectVariables(node.Declaration, PeekVars());
            return node;
        }

        public override SyntaxNode VisitAssignmentExpression(AssignmentExpressionSyntax node)
        {
            node = base.VisitAssignmentExpression(node) as AssignmentExpressionSyntax;

            // With a plain identifier on the left, this turns a pending default entry such as
            // `count{int}` into `count`, so later traces report the real value. Any other left
            // side adds only a name bound by a declaration pattern inside it, if there is one.
            CollectVariables(node.Left, PeekVars());

            return node;
        }

        public override SyntaxNode VisitInvocationExpression(InvocationExpressionSyntax node)
        {
            node = base.VisitInvocationExpression(node) as InvocationExpressionSyntax;

            // Adds names declared with `out Type name` or `out var name` in the arguments to the
            // current scope. Example: after `int.TryParse(s, out var n);` the following traces
            // list n.
            CollectVariables(node.ArgumentList, PeekVars());

            return node;
        }

        //---------------------------------------------------------
        // Helpers
        BlockSyntax ConvertFunctionExpressionToBlock(SyntaxNode funcNode, ArrowExpressionClauseSyntax node, bool isVoid, bool withReturn)
        {
            // The traces are nested conditions: the arrow-clause Step and End traces and the
            // expression follow the Begin trace only when each trace could be composed. Both Step
            // and End run before the expression is evaluated, and the whole list, Begin included,
            // ends up inside the try.
            var statements = new List<StatementSyntax>();

            var funcTrace = ComposeTraceStatement(funcNode, ExecEvent.Begin);
            if (funcTrace != null)
            {
                statements.Add(funcTrace);

                var beforeTrace = ComposeTraceStatement(node, ExecEvent.Step);
                if (beforeTrace != null)
                {
                    var afterTrace = ComposeTraceStatement(node, ExecEvent.End);
                    if (afterTrace != null)
                    {
                        statements.Add(beforeTrace);
                        statements.Add(afterTrace);
                        if (withReturn)
                        {
                            // When isVoid is set the expression stays a statement; otherwise it is
                            // returned.
                            if (isVoid)
                            {
                                statements.Add(SyntaxFactory.ExpressionStatement(node.Expression.WithoutLeadingTrivia()));
                            }
                            else
                            {
                                // The leading space separates `return` from the expression,
                                // because the keyword token built here carries no trivia.
                                statements.Add(SyntaxFactory.ReturnStatement(node.Expression.WithLeadingTrivia(new SyntaxTrivia[] { SyntaxFactory.Space })));
                            }
                        }
                        else
                        {
                            statements.Add(SyntaxFactory.ExpressionStatement(node.Expression.WithoutLeadingTrivia()));
                        }
                    }
                }
            }

            return SyntaxFactory.Block(CaptureExceptions(statements));
        }


        /// <summary>
        /// Produces `{ Begin; try { converted body } catch (Exception __roslynex__) { TraceCatch;
        /// throw; } }`, with the Begin trace outside the try. Example: for `int F(int a) { var b =
        /// a + 1; return b; }` the try holds a Step trace, `var b = a + 1;`, a Step trace that now
        /// includes b, an End trace and `return b;`.
        /// </summary>
        BlockSyntax ConvertFunctionStatementsToBlock(SyntaxNode funcNode, SyntaxList<StatementSyntax> statements, bool withReturn)
        {
            var convertedStatements = new List<StatementSyntax>();

            var funcTrace = ComposeTraceStatement(funcNode, ExecEvent.Begin);
            if (funcTrace != null)
            {
                convertedStatements.Add(funcTrace);

                SyntaxList<StatementSyntax> newStatements;
                // in case of empty statements (e.g. abstract functions), the input returned is not handled.
                if (statements.Any())
                    newStatements = ConvertStatements(statements, withReturn);
                else
                    newStatements = ComposeTraceReturnCall(funcNode);

                convertedStatements.AddRange(CaptureExceptions(newStatements));
            }

            return SyntaxFactory.Block(convertedStatements);
        }

        /// <summary>
        /// Wraps a lambda's expression body into a block with a single Step trace in front. With
        /// withReturn the expression is returned; otherwise it runs as a statement. This path adds
        /// no try/catch.
        /// </summary>
        BlockSyntax ConvertExpressionToBlock(ParenthesizedLambdaExpressionSyntax node, bool withReturn)
        {
            var statements = new List<StatementSyntax>();

            var beforeTrace = ComposeTraceStatement(node);
            if (beforeTrace != null)
            {
                statements.Add(beforeTrace);

                if (withReturn)
                {
                    statements.Add(SyntaxFactory.ReturnStatement(node.ExpressionBody.WithLeadingTrivia(new SyntaxTrivia[] { SyntaxFactory.Space })));
                }
                else
                {
                    statements.Add(SyntaxFactory.ExpressionStatement(node.ExpressionBody.WithoutLeadingTrivia()));
                }
            }
            //NOTE - NO END
            return SyntaxFactory.Block(statements);
        }

        /// <summary>
        /// The same conversion for a single-parameter lambda.
        /// </summary>
        BlockSyntax ConvertExpressionToBlock(SimpleLambdaExpressionSyntax node, bool withReturn)
        {
            var statements = new List<StatementSyntax>();

            var beforeTrace = ComposeTraceStatement(node);
            if (beforeTrace != null)
            {
                statements.Add(beforeTrace);

                if (withReturn)
                {
                    statements.Add(SyntaxFactory.ReturnStatement(node.ExpressionBody.WithLeadingTrivia(new SyntaxTrivia[] { SyntaxFactory.Space })));
                }
                else
                {
                    statements.Add(SyntaxFactory.ExpressionStatement(node.ExpressionBody.WithoutLeadingTrivia()));
                }
            }

            return SyntaxFactory.Block(statements);
        }

        /// <summary>
        /// A block is unwrapped and its statements converted in the current scope, without pushing
        /// a new scope as VisitBlock does. Any other statement becomes a one-statement block with
        /// its trace in front.
        /// </summary>
        BlockSyntax ConvertStatementToBlock(StatementSyntax statement)
        {
            if (statement is BlockSyntax blockStatement)
            {
                return ConvertStatementsToBlock(blockStatement.Statements);
            }

            return SyntaxFactory.Block(ConvertStatement(statement, false));
        }

        BlockSyntax ConvertStatementsToBlock(IEnumerable<StatementSyntax> statements)
        {
            // withReturn false: none of these statements gets an End trace.
            return SyntaxFactory.Block(ConvertStatements(statements, false));
        }

        /// <summary>
        /// `throw;` rethrows the caught exception, keeping its stack trace, after TraceCatch has
        /// reported it, so tracing does not swallow the error.
        /// </summary>
        SyntaxList<StatementSyntax> CaptureExceptions(IEnumerable<StatementSyntax> statements)
        {
            var traceCatchCall = ComposeTraceCatchCall(EXCEPTION_VARNAME);

            var tryStatements = SyntaxFactory.Block(statements);
            var tryStatement = SyntaxFactory.TryStatement(tryStatements, SyntaxFactory.List(new[] {
                                SyntaxFactory.CatchClause(SyntaxFactory.CatchDeclaration(SyntaxFactory.ParseTypeName("Exception").WithTrailingTrivia(SyntaxFactory.Space),
                                                                                        SyntaxFactory.Identifier(EXCEPTION_VARNAME)), null, SyntaxFactory.Block(new StatementSyntax[]{SyntaxFactory.ParseStatement(traceCatchCall), SyntaxFactory.ParseStatement("throw;")}))
                            }), null);

            return SyntaxFactory.List(new StatementSyntax[]{ tryStatement });

        }

        /// <summary>
        /// Only the statement at lastIndex receives withReturn. Example: with three statements and
        /// withReturn true, indexes 0 and 1 are converted with false and index 2 with true. Nested
        /// blocks go through VisitBlock and get no trace of their own.
        /// </summary>
        SyntaxList<StatementSyntax> ConvertStatements(IEnumerable<StatementSyntax> statements, bool withReturn)
        {
            int index = 0;
            int lastIndex = statements.Count() - 1;
            var outputStatements = new List<StatementSyntax>();

            foreach (var statement in statements)
            {
                if (statement is BlockSyntax astBlock)
                {
                    outputStatements.Add(Visit(astBlock) as BlockSyntax);
                }
                else
                {
                    outputStatements.AddRange(ConvertStatement(statement, withReturn && lastIndex == index));
                }
                index++;
            }

            return SyntaxFactory.List(outputStatements);
        }

        /// <summary>
        /// A statement without a "line" annotation is passed through without being visited.
        /// Otherwise its Step trace goes first. A return statement gets its End trace between the
        /// Step trace and the return, since code after a return never runs; a last statement with
        /// withReturn gets the End trace after it.
        /// </summary>
        SyntaxList<StatementSyntax> ConvertStatement(StatementSyntax statement, bool withReturn)
        {
            var statements = new List<StatementSyntax>();

            var beforeTrace = ComposeTraceStatement(statement);
            if (beforeTrace != null)
            {
                statements.Add(beforeTrace);

                var isReturnStatement = statement is ReturnStatementSyntax;

                if (isReturnStatement || withReturn)
                {
                    // Composed before the statement is visited, so it carries the same variable
                    // set as the Step trace.
                    var afterTrace = ComposeTraceStatement(statement, ExecEvent.End);
                    if (afterTrace != null)
                    {
                        if (isReturnStatement)
                        {
                            statements.Add(afterTrace);
                        }
                        statement = Visit(statement) as StatementSyntax;
                        statements.Add(statement);

                        if (!isReturnStatement)
                        {
                            statements.Add(afterTrace);
                        }

                        return SyntaxFactory.List(statements);
                    }
                }

                statement = Visit(statement) as StatementSyntax;
                statements.Add(statement);
            }
            else
            {
                statements.Add(statement);
            }

            return SyntaxFactory.List(statements);
        }

        /// <summary>
        /// Builds a lone End trace for a function node; the list is empty when the node has no
        /// "line" annotation.
        /// </summary>
        SyntaxList<StatementSyntax> ComposeTraceReturnCall(SyntaxNode node)
        {
            var statements = new List<StatementSyntax>();

            var line = node.GetAnnotations("line").FirstOrDefault();
            if (line != null)
            {
                int lineNumber = int.Parse(line.Data);
                string call = ComposeTraceCall(ExecEvent.End, lineNumber, reportGlobals: _reportGlobals);
                StatementSyntax statement = SyntaxFactory.ParseStatement(call);

                statements.Add(statement);
            }

            return SyntaxFactory.List(statements);
        }

        /// <summary>
        /// Returns null when the node has no "line" annotation. Only the first such annotation is
        /// used, and its Data must parse as an int or int.Parse throws.
        /// </summary>
        StatementSyntax ComposeTraceStatement(SyntaxNode node, ExecEvent kind = ExecEvent.Step)
        {
            StatementSyntax ret = null;

            var line = node.GetAnnotations("line").FirstOrDefault();

            if (line != null)
            {
                int lineNumber = int.Parse(line.Data);
                string call = ComposeTraceCall(kind, lineNumber, reportGlobals: _reportGlobals);
                if (call != null)
                {
                    ret = SyntaxFactory.ParseStatement(call);
                }
            }

            return ret;
        }

        /// <summary>
        /// Each name appears once, because Variable compares by name. Example: with locals a and
        /// count{int}, slot {4} becomes `new &lt;endpoint&gt;.Scope(new (string, object)[] {new
        /// ("a", a),new ("count", default(int))})`, with entries in set order. With no variables it
        /// becomes `new &lt;endpoint&gt;.Scope(System.Array.Empty&lt;(string, object)&gt;())`.
        /// </summary>
        string ComposeTraceCall(ExecEvent kind, int line, bool reportLocals = true, bool reportGlobals = false)
        {
            var vars = new HashSet<Variable>();
            if (reportLocals)
            {
                // gather all locals in current scopes
                foreach (var local in _locals)
                {
                    // Stack enumeration starts at the innermost scope, and UnionWith keeps the
                    // first entry it meets for each name.
                    vars.UnionWith(local);
                }
            }
            if (reportGlobals)
            {
                // gather all globals as well as globals for which
                vars.UnionWith(_globalScope);
                foreach (var param in _params)
                {
                    // Auto-declared params are wrapped as InjectedCodeParam; a global with the
                    // same name already in the set keeps its own entry.
                    if (param.AutoDeclare)
                    {
                        vars.Add(new Variable(param.Name, VariableKind.InjectedCodeParam));
                    }
                }
            }

            var sb = new StringBuilder();
            var vars_init = "System.Array.Empty<(string, object)>()";
            if (vars.Any())
            {
                sb.Append("new (string, object)[] {");
                sb.Append(string.Join(",", vars.Select(v =>
                {
                    // A name with a `{type}` suffix is an out parameter not yet assigned. Reading
                    // it would not compile, so `default(type)` is reported under the bare name.
                    var initMatch = s_initFinder.Match(v.Name);
                    if (initMatch.Success)
                    {
                        string varName = v.Name.Substring(0, v.Name.IndexOf('{'));
                        string varType = initMatch.Groups["type"].Value;
                        return $"new (\"{varName}\", default({varType}))";
                    }
                    // Everything else is read directly; `{v}` uses Variable.ToString, which is the
                    // plain name.
                    return $"new (\"{v}\", {v})";
                })));
                sb.Append('}');
                vars_init = sb.ToString();
            }
            return string.Format(_traceCallFormat, new object[] { _id, _filePath, line, (int)kind, "new " + _traceCallScopeFormat + "(" + vars_init + ")" });
        }

        /// <summary>
        /// Produces the statement placed in the generated catch clause, passing the caught
        /// exception variable by name.
        /// </summary>
        string ComposeTraceCatchCall(string exceptionValue)
        {
            return string.Format(_traceCatchCallFormat, _id, _filePath, exceptionValue);
        }

        /// <summary>
        /// Collects either the declarators of a local declaration or, failing that, the
        /// out-variable arguments of the first invocation found anywhere in the statement; later
        /// invocations in the same statement add nothing.
        /// </summary>
        void CollectVariables(GlobalStatementSyntax node, HashSet<Variable> varset)
        {
            var statement = node.Statement as LocalDeclarationStatementSyntax;
            if (statement is not null)
            {
                CollectVariables(statement.Declaration.Variables, varset);
                return;
            }

            var invocation = node.DescendantNodes().OfType<InvocationExpressionSyntax>().FirstOrDefault();
            if (invocation is not null)
            {
                CollectVariables(invocation.ArgumentList, varset);
            }
        }

        /// <summary>
        /// An out parameter is stored as `name{Type}` because C# forbids reading an out parameter
        /// before it is assigned. All other parameters, ref and in included, are stored by name.
        /// Example: `out int count` becomes `count{int}`.
        /// </summary>
        void CollectVariables(ParameterListSyntax node, HashSet<Variable> varset)
        {
            if (node == null)
                return;

            // Get all local variables
            foreach (var parameter in node.Parameters)
            {
                if (parameter.Modifiers.Any(m => m.IsKind(SyntaxKind.OutKeyword)))
                {
                    CollectDefaultVariable(parameter.Identifier, parameter.Type, varset);
                    continue;
                }

                CollectVariable(parameter.Identifier, VariableKind.Variable, varset);
            }
        }

        /// <summary>
        /// Only out arguments that declare a single new variable are collected. `out existing` and
        /// discards such as `out var _` add nothing.
        /// </summary>
        void CollectVariables(ArgumentListSyntax node, HashSet<Variable> varset)
        {
            if (node == null)
                return;

            foreach (var argument in node.Arguments)
            {
                if (argument.RefKindKeyword.IsKind(SyntaxKind.OutKeyword))
                {
                    var argumentExpression = argument.Expression as DeclarationExpressionSyntax;
                    if (argumentExpression != null)
                    {
                        var designation = argumentExpression.Designation as SingleVariableDesignationSyntax;
                        if (designation != null)
                        {
                            CollectVariable(designation.Identifier, VariableKind.Variable, varset);
                        }
                    }
                    continue;
                }
            }
        }

        /// <summary>
        /// Cases are tried in order and the first that applies returns. The declaration-pattern
        /// search therefore runs only for other forms, and it collects only the first
        /// DeclarationPattern found among the descendants.
        /// </summary>
        void CollectVariables(ExpressionSyntax node, HashSet<Variable> varset)
        {
            if (node == null)
            {
                return;
            }

            // any expression node which deals with variable scope must be handled here.
            var identExpr = node as IdentifierNameSyntax;
            if (identExpr is not null)
            {
                if (identExpr.IsVar)
                {
                    CollectVariable(identExpr, VariableKind.Variable, varset);
                }
                else
                {
                    // A plain identifier only turns a pending default entry into a plain one; see
                    // ClearDefaultVariable.
                    ClearDefaultVariable(identExpr, varset);
                }
                return;
            }
            var isPatternExpr = node as IsPatternExpressionSyntax;
            if (isPatternExpr is not null)
            {
                CollectVariables(isPatternExpr, varset);
                return;
            }
            var invocation = node as InvocationExpressionSyntax;
            if (invocation is not null)
            {
                CollectVariables(invocation.ArgumentList, varset);
                return;
            }
            var declPatternExpr = node.DescendantNodes().OfType<DeclarationPatternSyntax>().FirstOrDefault();
            if (declPatternExpr is not null)
            {
                var declDesignation = declPatternExpr.Designation as SingleVariableDesignationSyntax;
                if (declDesignation != null)
                {
                    CollectVariable(declDesignation.Identifier, VariableKind.Variable, varset);
                }
            }
        }

        void CollectVariables(VariableDeclarationSyntax node, HashSet<Variable> varset)
        {
            if (node == null)
                return;

            // Delegates to the declarator overload, which keeps only declarators with an
            // initializer.
            CollectVariables(node.Variables, varset);
        }

        void CollectVariables(SeparatedSyntaxList<VariableDeclaratorSyntax> variables, HashSet<Variable> varset)
        {
            // Declarators without an initializer are skipped because an unassigned local cannot be
            // read, so a trace naming it would not compile. Example: `int a = 1, b;` adds only a.
            foreach (var variable in variables)
            {
                if (variable.Initializer != null)
                {
                    CollectVariable(variable.Identifier, VariableKind.Variable, varset);
                }
            }
        }

        /// <summary>
        /// Records the identifier being tested, such as x in `x is string s`, with
        /// IsPatternExpression kind, which VisitIfStatement removes after the then-branch. The
        /// pattern's own designation is not collected here.
        /// </summary>
        void CollectVariables(IsPatternExpressionSyntax node, HashSet<Variable> varset)
        {
            if (node is null)
            {
                return;
            }

            // remove after scope ends
            if (node.Expression is IdentifierNameSyntax identExpr)
            {
                CollectVariable(identExpr, VariableKind.IsPatternExpression, varset);
            }
        }

        void CollectDefaultVariable(SyntaxToken token, TypeSyntax type, HashSet<Variable> varset)
        {
            // The type text is trimmed of its trivia. Example: `out List<int> items` gives
            // `items{List<int>}`, which s_initFinder later splits into name and type.
            var v = new Variable($"{token.Text}{{{type.ToFullString().Trim()}}}", VariableKind.Variable);
            if (varset.Contains(v))
            {
                return;
            }
            varset.Add(v);
        }

        void ClearDefaultVariable(IdentifierNameSyntax node, HashSet<Variable> varset)
        {
            string name = node.Identifier.Text;
            // Matches an entry whose name up to its first `{` equals the identifier, or an entry
            // equal to it outright, and replaces it with the bare name so that traces read the
            // real value. Only the set passed in is searched, so an entry held by an outer scope
            // stays as it is. Example: after `count = 5;` the entry `count{int}` becomes `count`.
            var v = varset.FirstOrDefault(v =>
            {
                int braceIndex = v.Name.IndexOf('{');
                if (braceIndex > -1)
                {
                    return v.Name.Substring(0, braceIndex) == name;
                }
                return v.Name == name;
            });
            if (v is not null)
            {
                varset.Remove(v);
                varset.Add(new Variable(name, VariableKind.Variable));
            }
        }


        void CollectVariable(IdentifierNameSyntax node, VariableKind kind, HashSet<Variable> varset)
        {
            if (node == null)
                return;

            CollectVariable(node.Identifier, kind, varset);
        }

        void CollectVariable(SyntaxToken token, VariableKind kind, HashSet<Variable> varset)
        {
            // Variable compares by name, so an existing entry keeps its kind and the new one is
            // ignored.
            Variable v = new Variable(token.Text, kind);
            if (varset.Contains(v))
            {
                return;
            }
            varset.Add(v);
        }

        HashSet<Variable> PeekVars()
        {
            // Top-level code runs with no scope pushed, so its names land in _globalScope.
            if (_locals.Count > 0)
                return _locals.Peek();

            return _globalScope;
        }

        /// <summary>
        /// Debug helper that writes one line per node: its type, up to its first ten characters of
        /// text and its line span. Children are indented one more space per level.
        /// </summary>
        public static string DumpSyntaxTree(SyntaxTree syntaxTree)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine();
            DumpSyntaxNode(string.Empty, builder, syntaxTree.GetRoot());
            return builder.ToString();
        }

        private static void DumpSyntaxNode(string indent, StringBuilder builder, SyntaxNode syntaxNode)
        {
            var nodeToString = syntaxNode.ToString();

            // Math.Min clamps the substring so that texts shorter than ten characters do not
            // throw. Example: `Console.WriteLine(x)` shows as `Console.Wr...`.
            builder.AppendLine(indent + " TYPE: " + syntaxNode.GetType().Name + " -> \"" + nodeToString.Substring(0, Math.Min(10, nodeToString.Length)).Trim() + "...\" " +
                                string.Format("@ {0}", syntaxNode.GetLocation().GetLineSpan()));

            indent = indent + " ";

            var childNodes = syntaxNode.ChildNodes();
            foreach (var node in childNodes)
            {
                DumpSyntaxNode(indent, builder, node);
            }
        }
    }
}
