using System;
using System.Linq;
using Brarario.Collections.ImmutableCollections;
using Brarario.Logging;

namespace Brarario.Core
{
    /// <summary>
    /// Marks a config of a new game.
    /// </summary>
    public interface IConfig
    {
    }

    /// <summary>
    /// An error that the game cannot go on from.
    /// </summary>
    public class FatalGameException : Exception
    {
        public FatalGameException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Hands out the game's configs by their type.
    /// </summary>
    public class DependencyResolver
    {
        private readonly ImmutableArray<IConfig> m_configs;

        public DependencyResolver(ImmutableArray<IConfig> configs)
        {
            m_configs = configs;
        }

        public T Resolve<T>()
        {
            T[] found = m_configs.OfType<T>().Take(1).ToArray();
            if (found.Length == 0)
                throw new InvalidOperationException("No " + typeof(T).Name + " was registered.");
            return found[0];
        }
    }

    /// <summary>
    /// Runs a game: the first update after StartNewGame sets it up from its configs, each later one
    /// advances its simulation by one step.
    /// </summary>
    public class Main
    {
        private Option<ImmutableArray<IConfig>> m_newGameConfigs;
        private Option<DependencyResolver> m_resolver;
        private long m_simStep;

        public event Action<DependencyResolver> NewGameStarted;

        public event Action<DependencyResolver> GameTerminated;

        public void StartNewGame(ImmutableArray<IConfig> configs)
        {
            m_newGameConfigs = configs;
        }

        public void Update()
        {
            if (m_newGameConfigs.HasValue)
            {
                ImmutableArray<IConfig> configs = m_newGameConfigs.Value;
                m_newGameConfigs = Option<ImmutableArray<IConfig>>.None;
                if (configs.Any(x => x == null))
                    throw new FatalGameException("The new game's configs hold a null config.");
                m_resolver = new DependencyResolver(configs);
                m_simStep = 0;
                Log.Info(string.Format("New game started with {0} configs.", configs.Count()));
                NewGameStarted?.Invoke(m_resolver.Value);
            }
            else if (m_resolver.HasValue)
            {
                m_simStep++;
            }
        }

        public void QuitGame()
        {
            if (m_resolver.IsNone)
                return;
            DependencyResolver resolver = m_resolver.Value;
            m_resolver = Option<DependencyResolver>.None;
            Log.Info(string.Format("Game terminated after {0} simulation steps.", m_simStep));
            GameTerminated?.Invoke(resolver);
        }
    }
}
