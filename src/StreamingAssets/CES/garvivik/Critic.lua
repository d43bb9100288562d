-- The critic's review: ProgressionAgentController calls calculateLine(score) once the critic has seen the painting
-- (context.score) and shows the returned text in the win panel.
function calculateLine(score)
    local s = context.score
    local lines
    if s.originality >= 0.5 then
        lines = { "A bold, silly new voice: I've seen nothing like it.", "Daring and original. This town has found its silly painter." }
    else
        lines = { "Familiar, yet honest work. The town loves it.", "Nothing new, but the crowd adores it." }
    end
    return random.line(lines) .. " " .. string.rep("*", random.intrange(3, 6)) .. " (" .. s.name .. ")"
end
