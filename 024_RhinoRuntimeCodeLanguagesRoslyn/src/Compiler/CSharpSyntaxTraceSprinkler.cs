/*
 * Instruments C# source for execution tracing: it rewrites a parsed tree so that generated calls
 * hand a trace endpoint the code's id, its URI, a 1-based source line, an event kind, and an array
 * of (name, value) pairs for the variables in scope. The work runs in two passes. First, the
 * nested annotator stamps statement-like nodes with a "line" annotation taken from the original
 * text. Then the outer rewriter inserts trace statements wherever it finds such an annotation.
 * While rewriting, a stack of name sets mirrors block and function scopes, and separate sets hold
 * top-level variables and the code's input/output names, so each trace names only variables
 * declared before it. Method, local function and block-bodied lambda bodies are also wrapped in a
 * try/catch that reports the exception to a second endpoint and rethrows it wrapped.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Rhino.Runtime.Code.Execution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Rhino.Runtime.Code.Languages.Roslyn.Compiler
{
    /// <summary>
    /// The static Sprinkle entry point builds a fresh instance per call, so the scope sets start
    /// empty for each tree.
    /// </summary>
    class CSharpSyntaxTraceSprinkler : CSharpSyntaxRewriter
    {
        /// <summary>
        /// Returns a new tree and leaves the input unchanged, since Roslyn trees are immutable.
        /// Both endpoint strings are pasted verbatim as the callee text in front of generated
        /// argument lists, so they must be expressions that resolve in the compiled code.
        /// </summary>
        public static SyntaxTree Sprinkle(SyntaxTree tree, ICode code, string traceEndpoint, string traceCatchEndpoint)
        {
            return new CSharpSyntaxTraceSprinkler(tree, code, traceEndpoint, traceCatchEndpoint).Sprinkle();
        }


        readonly SyntaxTree _tree;

        /// <summary>
        /// Both values are embedded inside verbatim string literals of every generated call, as
        /// arguments to the Guid and Uri constructors.
        /// </summary>
        readonly string _id;
        readonly string _filePath;
        /// <summary>
        /// Composite formats. In the trace form, {0} is the id, {1} the URI, {2} the line, {3} the
        /// event kind as an int and {4} the variable frame. In the catch form, {2} is the exception
        /// expression.
        /// </summary>
        readonly string _traceCallFormat;
        readonly string _traceCatchCallFormat;

        /// <summary>
        /// When set, traces also list _globals and _params. It is turned on for top-level
        /// statements.
        /// </summary>
        bool _reportGlobals;

        /// <summary>
        /// Names of the code's inputs and outputs. They are included only in traces that report
        /// globals.
        /// </summary>
        HashSet<string> _params = new HashSet<string>();
        /// <summary>
        /// Top-level variable names. This set is also where CollectVariables puts names when no
        /// local scope is open.
        /// </summary>
        HashSet<string> _globals = new HashSet<string>();
        /// <summary>
        /// One set per open scope. Every visitor that pushes a set pops it before returning. Traces
        /// merge every set on the stack, so inner code sees names from all enclosing scopes.
        /// </summary>
        Stack<HashSet<string>> _locals = new Stack<HashSet<string>>();



        private CSharpSyntaxTraceSprinkler(SyntaxTree tree, ICode code, string traceEndpoint, string traceCatchEndpoint)
            : base(visitIntoStructuredTrivia: false)
        {
            _tree = tree;

            _id = code.Id.ToString();
            _filePath = code.Uri.ToString();
            // The doubled quotes in the C# literal yield single quotes, so the generated text
            // reads, for example, traceEndpoint(new Guid(@"<id>"), new Uri(@"<uri>"), 12, <kind>,
            // <frame>); followed by a newline.
            _traceCallFormat = traceEndpoint + "(new Guid(@\"{0}\"), new Uri(@\"{1}\"), {2}, {3}, {4});\n";
            _traceCatchCallFormat = traceCatchEndpoint + "(new Guid(@\"{0}\"), new Uri(@\"{1}\"), {2});\n";

            // Inputs and outputs share one set, so a name used for both is held once.
            foreach (var param in code.Inputs) _params.Add(param.Name);
            foreach (var param in code.Outputs) _params.Add(param.Name);
        }

        /// <summary>
        /// Order matters here. Annotation runs on the untouched tree so that line numbers come from
        /// the source text, and the rewrite then reads those annotations instead of positions.
        /// </summary>
        public SyntaxTree Sprinkle()
        {
            var annotatedTree = new CSharpTraceSprinklerAnnotator(_tree).Annotate();
            var transformedTree = Visit(annotatedTree);
            // Wraps the rewritten root in a fresh tree. Positions in it no longer match the
            // source, which is why lines travel as annotations.
            var result = SyntaxFactory.SyntaxTree(transformedTree);
            return result;
        }

        public override SyntaxNode VisitCompilationUnit(CompilationUnitSyntax node)
        {
            // Children are rewritten first. This runs VisitGlobalStatement for each top-level
            // statement and may add names to _globals along the way.
            node = base.VisitCompilationUnit(node) as CompilationUnitSyntax;

            // Top-level statements or script code appear as GlobalStatementSyntax children.
            // Without any, the unit is returned after the child rewrite alone.
            var globals = node.ChildNodes().OfType<GlobalStatementSyntax>();
            if (globals.Any())
            {
                // Names gathered during the child pass are dropped so they can be re-added one
                // statement at a time below. A trace must not name a variable declared further
                // down, or the generated code would not compile.
                _globals.Clear();
                _reportGlobals = true;

                // TrackNodes lets each original statement be found again after earlier
                // replacements have produced new roots.
                var nodes = node.TrackNodes(globals);
                foreach (var global in globals)
                {
                    var stmt = global.Statement;

                    // Trace everything but local functions, try, do and block statements.
                    if (!(stmt is LocalFunctionStatementSyntax) && !(stmt is TryStatementSyntax) && !(stmt is DoStatementSyntax) && !(stmt is BlockSyntax))
                    {
                        // Finds this statement's current version in the latest root. Null means it
                        // is no longer tracked.
                        var current = nodes.GetCurrentNode(global);
                        if (current != null)
                        {
                            // With _reportGlobals set, this trace lists the globals collected so
                            // far plus the inputs and outputs.
                            var statement = ComposeTraceStatement(current, kind: ExecEvent.Evaluation);
                            if (statement != null)
                            {
                                // The statement is replaced by two: the trace, then the original
                                // with its leading trivia removed.
                                nodes = nodes.ReplaceNode(current, new[] {
                                    SyntaxFactory.GlobalStatement(statement),
                                    current.WithoutLeadingTrivia()
                                });
                            }

                            // Collected after the trace is composed, so a declared variable first
                            // appears in the next statement's trace. For example, with int a = 1;
                            // Print(a); the first trace has no a and the second lists ("a", a).
                            CollectGlobalVariables(current);
                        }
                    }
                }

                return nodes;
            }

            return node;
        }

        public override SyntaxNode VisitGlobalStatement(GlobalStatementSyntax node)
        {
            // Set for the statement's whole subtree, so nested traces in top-level code also
            // report globals, inputs and outputs. It is cleared on the way out.
            _reportGlobals = true;
            node = base.VisitGlobalStatement(node) as GlobalStatementSyntax;
            _reportGlobals = false;
            return node;
        }

        /// <summary>
        /// Only top-level local declarations add names. Other statement kinds add nothing here.
        /// </summary>
        void CollectGlobalVariables(GlobalStatementSyntax node)
        {
            var locals = node.Statement as LocalDeclarationStatementSyntax;
            if (locals != null)
            {
                foreach (var variable in locals.Declaration.Variables)
                    _globals.Add(variable.Identifier.Text);
            }
        }

        public override SyntaxNode VisitLocalFunctionStatement(LocalFunctionStatementSyntax node)
        {
            // Opens the function's own scope. Parameters go into it, so traces in the body list
            // them.
            _locals.Push(new HashSet<string>());

            CollectVariables(node.ParameterList);

            var body = node.Body;
            if (body != null)
            {
                // The body is rebuilt instead of visited by the base class: a Start trace, then
                // each statement traced, inside a try/catch.
                var rewrittenBody = ConvertFunctionStatementsToBlock(node, body.Statements);
                node = node.WithBody(rewrittenBody);
            }
            else
            {
                var expression = node.ExpressionBody;
                if (expression != null)
                {
                    // Any return type other than the predefined void keyword gets a return
                    // statement. For example, int F() => x + 1 becomes a block ending in return x
                    // + 1;, while void G() => Log() ends in Log();.
                    bool withReturn = !(node.ReturnType is PredefinedTypeSyntax predefined && predefined.Keyword.IsKind(SyntaxKind.VoidKeyword));
                    var rewrittenExpression = ConvertFunctionExpressionToBlock(node, expression, withReturn);
                    // The expression body is cleared before the block is set, since a declaration
                    // cannot have both.
                    node = node.WithExpressionBody(null).WithBody(rewrittenExpression);
                }
            }

            _locals.Pop();

            return node;
        }

        public override SyntaxNode VisitMethodDeclaration(MethodDeclarationSyntax node)
        {
            // Same scope handling as for local functions: parameters other than out parameters are
            // visible to every trace in the body.
            _locals.Push(new HashSet<string>());

            CollectVariables(node.ParameterList);

            var body = node.Body;
            if (body != null)
            {
                var rewrittenBody = ConvertFunctionStatementsToBlock(node, body.Statements);
                node = node.WithBody(rewrittenBody);
            }
            else
            {
                var expression = node.ExpressionBody;
                if (expression != null)
                {
                    bool withReturn = !(node.ReturnType is PredefinedTypeSyntax predefined && predefined.Keyword.IsKind(SyntaxKind.VoidKeyword));
                    var rewrittenExpression = ConvertFunctionExpressionToBlock(node, expression, withReturn);
                    // The semicolon that ended the arrow form is replaced with a None token,
                    // because a block-bodied method has no trailing semicolon.
                    node = node
                        .WithExpressionBody(null)
                        .WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.None))
                        .WithBody(rewrittenExpression);
                }
            }

            _locals.Pop();

            return node;
        }

        public override SyntaxNode VisitSimpleLambdaExpression(SimpleLambdaExpressionSyntax node)
        {
            // Only block-bodied simple lambdas are rewritten. An expression-bodied one such as x
            // => x * 2 is returned unchanged, and its inside is not visited.
            _locals.Push(new HashSet<string>());

            // The single parameter goes into the lambda's own scope.
            CollectVariables(node.Parameter.Identifier);

            var body = node.Body as BlockSyntax;
            if (body != null)
            {
                var rewrittenBody = ConvertFunctionStatementsToBlock(node, body.Statements);
                node = node.WithBody(rewrittenBody);
            }

            _locals.Pop();

            return node;
        }

        public override SyntaxNode VisitIfStatement(IfStatementSyntax node)
        {

            // This scope holds pattern variables from the condition. For example, if (o is string
            // s) adds s, so traces inside the body list it.
            _locals.Push(new HashSet<string>());

            CollectVariables(node.Condition);

            // Base visiting rewrites a block body through VisitBlock. A single non-block statement
            // is wrapped below so it gets its own trace.
            node = base.VisitIfStatement(node) as IfStatementSyntax;

            if (!(node.Statement is BlockSyntax))
            {
                // For example, if (a) b(); becomes if (a) { trace; b(); }.
                var block = ConvertStatementToBlock(node.Statement);
                node = node.WithStatement(block);
            }

            _locals.Pop();

            return node;
        }

        public override SyntaxNode VisitElseClause(ElseClauseSyntax node)
        {
            // Same wrapping as for if. An else if is wrapped too, giving else { trace; if ... }.
            node = base.VisitElseClause(node) as ElseClauseSyntax;

            if (!(node.Statement is BlockSyntax))
            {
                var block = ConvertStatementToBlock(node.Statement);
                node = node.WithStatement(block);
            }

            return node;
        }

        public override SyntaxNode VisitForStatement(ForStatementSyntax node)
        {
            // Loop variables declared in the header go into this scope so the per-iteration trace
            // can read them.
            _locals.Push(new HashSet<string>());

            CollectVariables(node.Declaration);

            // The loop's own trace is placed first inside the body. It therefore fires once per
            // iteration with the current loop variable values, not once before the loop.
            var start = ComposeTraceStatement(node, kind: ExecEvent.Evaluation);
            // The header (initializer, condition, incrementors) is not visited. Only the body's
            // statements are rewritten.
            var statement = ConvertStatementToBlock(node.Statement);
            var statements = new List<StatementSyntax> { start };
            statements.AddRange(statement.Statements);

            _locals.Pop();

            // For example, for (int i = 0; i < n; i++) sum += i; becomes for (...) { loop trace
            // with i; trace; sum += i; }.
            return node.WithStatement(SyntaxFactory.Block(statements));
        }

        public override SyntaxNode VisitForEachStatement(ForEachStatementSyntax node)
        {
            _locals.Push(new HashSet<string>());

            // The iteration variable, such as item in foreach (var item in list), is added so
            // traces inside the body report it.
            CollectVariables(node.Identifier);

            var start = ComposeTraceStatement(node, kind: ExecEvent.Evaluation);
            var statement = ConvertStatementToBlock(node.Statement);
            var statements = new List<StatementSyntax> { start };
            statements.AddRange(statement.Statements);

            _locals.Pop();

            return node.WithStatement(SyntaxFactory.Block(statements));
        }

        public override SyntaxNode VisitWhileStatement(WhileStatementSyntax node)
        {
            _locals.Push(new HashSet<string>());

            // Pattern variables from the condition join the scope. For example, while (q.Dequeue()
            // is Node n) makes n visible to body traces.
            CollectVariables(node.Condition);

            // As with for, this trace is the first statement of the body and runs on each pass.
            var start = ComposeTraceStatement(node, kind: ExecEvent.Evaluation);
            var statement = ConvertStatementToBlock(node.Statement);
            var statements = new List<StatementSyntax> { start };
            statements.AddRange(statement.Statements);

            _locals.Pop();

            return node.WithStatement(SyntaxFactory.Block(statements));
        }

        public override SyntaxNode VisitDoStatement(DoStatementSyntax node)
        {
            _locals.Push(new HashSet<string>());

            // This trace carries the line of the while keyword and is appended after the body's
            // statements, so it fires at the end of each pass that reaches them, just before the
            // condition is tested.
            var start = ComposeTraceStatement(node, kind: ExecEvent.Evaluation);
            var block = ConvertStatementToBlock(node.Statement);
            var statements = new List<StatementSyntax>();
            statements.AddRange(block.Statements);
            statements.Add(start);

            // Names declared in the condition are not in scope inside the body, so they are
            // collected only after the body traces are composed.
            CollectVariables(node.Condition);

            _locals.Pop();

            return node.WithStatement(SyntaxFactory.Block(statements));
        }

        public override SyntaxNode VisitUsingStatement(UsingStatementSyntax node)
        {
            // Resources declared in the header join a scope that covers the body.
            _locals.Push(new HashSet<string>());

            CollectVariables(node.Declaration);

            node = base.VisitUsingStatement(node) as UsingStatementSyntax;

            if (!(node.Statement is BlockSyntax))
            {
                // A single-statement body becomes a braced block with a trace in front, as for if.
                var block = ConvertStatementToBlock(node.Statement);
                node = node.WithStatement(block);
            }

            _locals.Pop();

            return node;
        }

        public override SyntaxNode VisitCatchClause(CatchClauseSyntax node)
        {
            // The exception variable, if the clause names one, is added so traces inside the
            // handler report it. Both catch (Exception) without a name and a bare catch add
            // nothing.
            _locals.Push(new HashSet<string>());

            if (node.Declaration != null && !node.Declaration.Identifier.IsKind(SyntaxKind.None))
            {
                CollectVariables(node.Declaration.Identifier);
            }

            node = base.VisitCatchClause(node) as CatchClauseSyntax;

            _locals.Pop();

            return node;
        }

        public override SyntaxNode VisitSwitchSection(SwitchSectionSyntax node)
        {
            // Each section's statements are traced in place without a new scope, so variables
            // declared in a section go into whatever scope is on top. The base class is not
            // called; the statements are visited through ConvertStatement.
            return node.WithStatements(ConvertStatements(node.Statements, false));
        }

        public override SyntaxNode VisitFixedStatement(FixedStatementSyntax node)
        {
            // Pointer variables declared in the header join a scope covering the body. A non-block
            // body is wrapped as for using.
            _locals.Push(new HashSet<string>());

            CollectVariables(node.Declaration);

            node = base.VisitFixedStatement(node) as FixedStatementSyntax;

            if (!(node.Statement is BlockSyntax))
            {
                var block = ConvertStatementToBlock(node.Statement);
                node = node.WithStatement(block);
            }

            _locals.Pop();

            return node;
        }

        public override SyntaxNode VisitBlock(BlockSyntax node)
        {
            // Each block gets its own scope, matching C# block scoping, so names declared inside
            // drop out of traces after the closing brace.
            _locals.Push(new HashSet<string>());

            // Every statement in the block is traced. Nested blocks come back here through
            // ConvertStatements.
            node = ConvertStatementsToBlock(node.Statements);

            _locals.Pop();

            return node;
        }

        public override SyntaxNode VisitLocalDeclarationStatement(LocalDeclarationStatementSyntax node)
        {
            node = base.VisitLocalDeclarationStatement(node) as LocalDeclarationStatementSyntax;
            // ConvertStatement composes the trace before visiting the statement, so a
            // declaration's own trace does not list the variable it declares. Only later traces
            // see it.
            CollectVariables(node.Declaration);
            return node;
        }

        public override SyntaxNode VisitAssignmentExpression(AssignmentExpressionSyntax node)
        {
            node = base.VisitAssignmentExpression(node) as AssignmentExpressionSyntax;
            // Assigning to a plain identifier, such as y = 3, adds y to the innermost scope, or to
            // _globals outside any scope. A member or element target such as p.X = 3 or a[i] = 3
            // adds nothing.
            CollectVariables(node.Left);
            return node;
        }

        /// <summary>
        /// Builds the block for an arrow body: a Start trace at the function's line, then
        /// Evaluation and End traces at the arrow's line, then the expression, all inside the
        /// try/catch from CaptureExceptions. End is placed before the expression because nothing
        /// can run after a return statement.
        /// </summary>
        private BlockSyntax ConvertFunctionExpressionToBlock(SyntaxNode funcNode, ArrowExpressionClauseSyntax node, bool withReturn)
        {
            var statements = new List<StatementSyntax>();

            var start = ComposeTraceStatement(funcNode, kind: ExecEvent.Start);
            if (start != null)
            {
                statements.Add(start);

                var evaluation = ComposeTraceStatement(node, kind: ExecEvent.Evaluation);
                if (evaluation != null)
                {
                    var end = ComposeTraceStatement(node, kind: ExecEvent.End);
                    if (end != null)
                    {
                        statements.Add(evaluation);
                        statements.Add(end);
                        if (withReturn)
                            statements.Add(SyntaxFactory.ReturnStatement(node.Expression.WithLeadingTrivia(new [] { SyntaxFactory.Whitespace(" ") })));
                        else statements.Add(SyntaxFactory.ExpressionStatement(node.Expression.WithoutLeadingTrivia()));
                    }
                }
            }

            return SyntaxFactory.Block(CaptureExceptions(statements));
        }

        /// <summary>
        /// The Start trace comes first and outside the try. Every statement is then traced with
        /// withReturn set, so the last one also gets an End trace. For example, { var a = 1; return
        /// a; } yields Start; try { Eval; var a = 1; Eval with a; End with a; return a; } catch
        /// ....
        /// </summary>
        private BlockSyntax ConvertFunctionStatementsToBlock(SyntaxNode funcNode, SyntaxList<StatementSyntax> statements)
        {
            var rewritten = new List<StatementSyntax>();

            var start = ComposeTraceStatement(funcNode, kind: ExecEvent.Start);
            if (start != null)
            {
                rewritten.Add(start);
                rewritten.AddRange(CaptureExceptions(ConvertStatements(statements, true)));
            }

            return SyntaxFactory.Block(rewritten);
        }

        /// <summary>
        /// Turns an expression-bodied lambda into a block: one Evaluation trace at the lambda's
        /// line, followed by a return of the expression, or an expression statement when withReturn
        /// is false. No try/catch is added here.
        /// </summary>
        private BlockSyntax ConvertExpressionToBlock(ParenthesizedLambdaExpressionSyntax node, bool withReturn)
        {
            var statements = new List<StatementSyntax>();

            var evaluation = ComposeTraceStatement(node, kind: ExecEvent.Evaluation);
            if (evaluation != null)
            {
                statements.Add(evaluation);
                if (withReturn)
                    statements.Add(SyntaxFactory.ReturnStatement(node.ExpressionBody.WithLeadingTrivia(new[] { SyntaxFactory.Whitespace(" ") })));
                else statements.Add(SyntaxFactory.ExpressionStatement(node.ExpressionBody.WithoutLeadingTrivia()));
            }

            return SyntaxFactory.Block(statements);
        }

        /// <summary>
        /// Same as the overload above, for single-parameter lambdas.
        /// </summary>
        private BlockSyntax ConvertExpressionToBlock(SimpleLambdaExpressionSyntax node, bool withReturn)
        {
            var statements = new List<StatementSyntax>();

            var evaluation = ComposeTraceStatement(node, kind: ExecEvent.Evaluation);
            if (evaluation != null)
            {
                statements.Add(evaluation);
                if (withReturn)
                    statements.Add(SyntaxFactory.ReturnStatement(node.ExpressionBody.WithLeadingTrivia(new[] { SyntaxFactory.Whitespace(" ") })));
                else statements.Add(SyntaxFactory.ExpressionStatement(node.ExpressionBody.WithoutLeadingTrivia()));
            }

            return SyntaxFactory.Block(statements);
        }

        /// <summary>
        /// A block's statements are traced directly without visiting the block itself, so no extra
        /// scope is pushed here and the caller's scope covers them. A single statement becomes a
        /// one-statement block preceded by its trace.
        /// </summary>
        private BlockSyntax ConvertStatementToBlock(StatementSyntax statement)
        {
            if (statement is BlockSyntax block)
            {
                return ConvertStatementsToBlock(block.Statements);
            }

            return SyntaxFactory.Block(ConvertStatement(statement, false));
        }

        private BlockSyntax ConvertStatementsToBlock(IEnumerable<StatementSyntax> statements)
        {
            return SyntaxFactory.Block(ConvertStatements(statements, false));
        }

        /// <summary>
        /// Wraps the statements as try { ... } catch (Exception _ex_) { catch endpoint(id, uri,
        /// _ex_); throw new RoslynCodeException(_ex_); }. Any exception is reported, then
        /// resurfaces as RoslynCodeException with the original as its argument.
        /// </summary>
        private SyntaxList<StatementSyntax> CaptureExceptions(IEnumerable<StatementSyntax> statements)
        {
            
            // The catch trace receives _ex_ as code, not as a string literal, so it must match the
            // catch variable name declared below.
            var traceCatchCall = ComposeTraceCatchCall("_ex_");

            var block = SyntaxFactory.Block((SyntaxList<StatementSyntax>)new SyntaxList<SyntaxNode>(statements));
            var catchClauses = new List<CatchClauseSyntax>();

            catchClauses.Add(SyntaxFactory.CatchClause(
                SyntaxFactory.CatchDeclaration(
                    SyntaxFactory.ParseTypeName("Exception").WithTrailingTrivia( new [] { SyntaxFactory.Whitespace(" ") }),
                    SyntaxFactory.Identifier("_ex_")),
                null, 
                SyntaxFactory.Block( new[] {
                    SyntaxFactory.ParseStatement(traceCatchCall),
                    SyntaxFactory.ParseStatement("throw new Rhino.Runtime.Code.Languages.Roslyn.Core.RoslynCodeException(_ex_);") } )));

            var tryStmt = SyntaxFactory.TryStatement(block, new SyntaxList<CatchClauseSyntax>(catchClauses), null);

            return SyntaxFactory.List(new List<StatementSyntax>() { tryStmt });
        }

        /// <summary>
        /// withReturn applies only to the last statement. With three statements, total is 2, so
        /// only index 2 gets an End trace. Blocks are not traced themselves; visiting them opens a
        /// nested scope and traces their content. An empty input returns an empty list.
        /// </summary>
        private SyntaxList<StatementSyntax> ConvertStatements(IEnumerable<StatementSyntax> statements, bool withReturn)
        {
            if (statements.Any())
            {
                var list = new List<StatementSyntax>();
                var total = statements.Count() - 1;
                var index = 0;
                foreach (var statement in statements)
                {
                    // Blocks would be rewritten by the Rewriter anyway.
                    if (statement is BlockSyntax block)
                    {
                        list.Add(Visit(block) as BlockSyntax);
                    }
                    else
                    {
                        list.AddRange(ConvertStatement(statement, withReturn && total == index));
                    }

                    index++;
                }


                return SyntaxFactory.List(list);
            }

            return SyntaxFactory.List<StatementSyntax>(statements);
        }

        private SyntaxList<StatementSyntax> ConvertStatement(StatementSyntax statement, bool withReturn)
        {
            var list = new List<StatementSyntax>();

            var start = ComposeTraceStatement(statement, kind: ExecEvent.Evaluation);
            if (start != null)
            {
                list.Add(start);
                // Return statements always get an End trace after their Evaluation trace. Other
                // statements get one only when withReturn is set.
                if (statement is ReturnStatementSyntax || withReturn)
                {
                    var end = ComposeTraceStatement(statement, kind: ExecEvent.End);
                    if (end != null)
                        list.Add(end);
                }

                // The statement is visited after its trace is composed. Names it declares are
                // therefore collected only for later traces, and nested blocks, loops and lambdas
                // inside it are rewritten.
                statement = Visit(statement) as StatementSyntax;
                list.Add(statement);
            }
            else
            {
                // A statement without a line annotation, such as a kind the annotator does not
                // mark, is kept as is, and its children are not visited.
                list.Add(statement);
            }

            return SyntaxFactory.List(list);
        }

        /// <summary>
        /// Returns null when the node carries no "line" annotation, and callers check for null
        /// before adding. The annotator writes the line as a decimal integer, which int.Parse reads
        /// back.
        /// </summary>
        private StatementSyntax ComposeTraceStatement(SyntaxNode node, ExecEvent kind = ExecEvent.Evaluation)
        {
            var annotation = node.GetAnnotations("line").FirstOrDefault();
            if (annotation != null)
            {
                var line = int.Parse(annotation.Data);
                return SyntaxFactory.ParseStatement(ComposeTraceCall(kind, line, reportGlobals: _reportGlobals));
            }

            return null;
        }

        private string ComposeTraceCall(ExecEvent kind, int line, bool reportLocals = true, bool reportGlobals = false)
        {
            var vars = new HashSet<string>();
            if (reportLocals)
            {
                foreach (var entry in _locals)
                {
                    vars.UnionWith(entry);
                }
            }

            if (reportGlobals)
            {
                vars.UnionWith(_globals);
                vars.UnionWith(_params);
            }


            var frame = new StringBuilder();
            frame.Append("new (string, object)[] {");
            frame.Append(string.Join(",", vars.Select(v => "(\"" + v + "\", " + v + ")")));
            frame.Append("}");

            return string.Format(_traceCallFormat,
                _id,
                _filePath,
                line,
                (int)kind,
                vars.Any() ? frame.ToString() : "System.Array.Empty<(string,object)>()"
            );
        }

        /// <summary>
        /// Fills the catch format with the id, the URI and the exception expression. exceptionValue
        /// is inserted as code.
        /// </summary>
        private string ComposeTraceCatchCall(string exceptionValue)
        {

            return string.Format(_traceCatchCallFormat,
                _id,
                _filePath,
                exceptionValue
            );
        }

        /// <summary>
        /// Out parameters are left out because they are unassigned on entry, and reading one in a
        /// trace before the body assigns it would not compile. Plain, ref and in parameters are
        /// added.
        /// </summary>
        private void CollectVariables(ParameterListSyntax node)
        {
            if (node == null) return;

            foreach (var param in node.Parameters)
                if (!param.Modifiers.Any(m => m.IsKind(SyntaxKind.OutKeyword)))
                    CollectVariables(param.Identifier);
        }

        /// <summary>
        /// A bare identifier is added directly. Any other expression adds only the first
        /// declaration pattern among its descendants, and only when it designates a single
        /// variable. For example, o is int n adds n, while o is int _ adds nothing.
        /// </summary>
        private void CollectVariables(ExpressionSyntax node)
        {
            if (node == null) return;

            if (node is IdentifierNameSyntax identifer) 
            {
                CollectVariables(identifer);
                return;
            }

            // 'input is string s' produces a DeclarationPatternSyntax
            //    and 's' needs to be added to the set of available variables
            var declarationPattern = node
                .DescendantNodes()
                .OfType<DeclarationPatternSyntax>()
                .FirstOrDefault();

            if (declarationPattern != null && declarationPattern.Designation is SingleVariableDesignationSyntax singleVariableDesignation)
            {
                CollectVariables(singleVariableDesignation.Identifier);
            }
        }

        /// <summary>
        /// Adds every declarator, so int a = 1, b = 2 adds both a and b.
        /// </summary>
        private void CollectVariables(VariableDeclarationSyntax node)
        {
            if (node == null) return;

            foreach (var variable in node.Variables)
                CollectVariables(variable.Identifier);
        }

        private void CollectVariables(IdentifierNameSyntax node)
        {
            if (node == null) return;

            CollectVariables(node.Identifier);
        }

        private void CollectVariables(SyntaxToken token)
        {
            (_locals.Count > 0 ? _locals.Peek() : _globals).Add(token.Text);
        }


        /// <summary>
        /// Debugging aid. It returns a leading empty line, then one line per node in depth-first
        /// order, each showing the node type, up to ten characters of its text and its line span.
        /// </summary>
        public static string DumpSyntaxTree(SyntaxTree syntaxTree)
        {
            var builder = new StringBuilder();
            builder.AppendLine();

            DumpSyntaxNode(string.Empty, builder, syntaxTree.GetRoot());
            return builder.ToString();
        }


        private static void DumpSyntaxNode(string indent, StringBuilder builder, SyntaxNode syntaxNode)
        {
            string text = syntaxNode.ToString();

            // Math.Min guards nodes shorter than ten characters. Trim applies after the cut.
            builder.AppendLine($"{indent} TYPE: {syntaxNode.GetType().Name} -> \"{text.Substring(0, Math.Min(10, text.Length)).Trim()}...\" @ {syntaxNode.GetLocation().GetLineSpan()}");

            // Each level of children is indented one more space than its parent.
            indent += " ";

            foreach (var childNode in syntaxNode.ChildNodes())
            {
                DumpSyntaxNode(indent, builder, childNode);
            }
        }

        /// <summary>
        /// First pass. It attaches a "line" annotation holding the 1-based start line to each node
        /// kind it overrides: statements, methods, local functions, arrow clauses and lambdas.
        /// Blocks and other kinds get none, so the second pass gives them no trace of their own.
        /// </summary>
        class CSharpTraceSprinklerAnnotator : CSharpSyntaxRewriter
        {
            readonly SyntaxTree _tree;

            public CSharpTraceSprinklerAnnotator(SyntaxTree tree)
                : base(visitIntoStructuredTrivia: false)
            {
                _tree = tree;
            }

            public SyntaxNode Annotate()
            {
                return Visit(_tree.GetRoot());
            }

            public override SyntaxNode VisitGlobalStatement(GlobalStatementSyntax node)
            {
                // The line is read from the node before its children are rewritten, while it still
                // belongs to the parsed tree, so it reflects the source position.
                var annotations = CreateAnnotations(node);
                node = base.VisitGlobalStatement(node) as GlobalStatementSyntax;
                // The annotation goes onto the rewritten node, whose children already carry their
                // own annotations.
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitIfStatement(IfStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitIfStatement(node) as IfStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitElseClause(ElseClauseSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitElseClause(node) as ElseClauseSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitForStatement(ForStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitForStatement(node) as ForStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitForEachStatement(ForEachStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitForEachStatement(node) as ForEachStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitDoStatement(DoStatementSyntax node)
            {
                // NOTE Using the line of 'while' token as 'do' might not be
                //      associated to an actual line of the source code.
                var annotations = CreateAnnotations(GetLineNumber(node.WhileKeyword));
                node = base.VisitDoStatement(node) as DoStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitWhileStatement(WhileStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitWhileStatement(node) as WhileStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitTryStatement(TryStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitTryStatement(node) as TryStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitUsingStatement(UsingStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitUsingStatement(node) as UsingStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitExpressionStatement(ExpressionStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitExpressionStatement(node) as ExpressionStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitLocalDeclarationStatement(LocalDeclarationStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitLocalDeclarationStatement(node) as LocalDeclarationStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitLocalFunctionStatement(LocalFunctionStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitLocalFunctionStatement(node) as LocalFunctionStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitArrowExpressionClause(ArrowExpressionClauseSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitArrowExpressionClause(node) as ArrowExpressionClauseSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitParenthesizedLambdaExpression(ParenthesizedLambdaExpressionSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitParenthesizedLambdaExpression(node) as ParenthesizedLambdaExpressionSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitSimpleLambdaExpression(SimpleLambdaExpressionSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitSimpleLambdaExpression(node) as SimpleLambdaExpressionSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitMethodDeclaration(MethodDeclarationSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitMethodDeclaration(node) as MethodDeclarationSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitBreakStatement(BreakStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitBreakStatement(node) as BreakStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitCheckedStatement(CheckedStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitCheckedStatement(node) as CheckedStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitContinueStatement(ContinueStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitContinueStatement(node) as ContinueStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitFixedStatement(FixedStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitFixedStatement(node) as FixedStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitGotoStatement(GotoStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitGotoStatement(node) as GotoStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitLabeledStatement(LabeledStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitLabeledStatement(node) as LabeledStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitLockStatement(LockStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitLockStatement(node) as LockStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitReturnStatement(ReturnStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitReturnStatement(node) as ReturnStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitSwitchStatement(SwitchStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitSwitchStatement(node) as SwitchStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitThrowStatement(ThrowStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitThrowStatement(node) as ThrowStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitUnsafeStatement(UnsafeStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitUnsafeStatement(node) as UnsafeStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            public override SyntaxNode VisitYieldStatement(YieldStatementSyntax node)
            {
                var annotations = CreateAnnotations(node);
                node = base.VisitYieldStatement(node) as YieldStatementSyntax;
                return node.WithAdditionalAnnotations(annotations);
            }

            static IEnumerable<SyntaxAnnotation> CreateAnnotations(SyntaxNode node)
            {
                return CreateAnnotations(GetLineNumber(node));
            }

            static IEnumerable<SyntaxAnnotation> CreateAnnotations(int line)
            {
                // The kind "line" is the key ComposeTraceStatement looks up, and the data is the
                // line number as text.
                return new List<SyntaxAnnotation>{
                    new SyntaxAnnotation("line", line.ToString())
                };
            }

            static int GetLineNumber(SyntaxNode node)
            {
                // Line positions are zero-based, so a statement on the source's third line gives
                // 3. The location covers the node's span without leading trivia, so comments above
                // a statement do not shift its line.
                return node.GetLocation().GetLineSpan().StartLinePosition.Line + 1;
            }

            static int GetLineNumber(SyntaxToken token)
            {
                // Token form, used for the while keyword of a do loop.
                return token.GetLocation().GetLineSpan().StartLinePosition.Line + 1;
            }
        }
    }
}
