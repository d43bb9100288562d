-- The critic's review: ProgressionAgentController calls calculateLine(score) once the critic has seen the painting
-- (context.score) and shows the returned text in the win panel.
function calculateLine(score)
    local s = context.score
    local lines
    if s.originality >= 0.5 then
        lines = { "A bold new voice on the seven seas: I've seen nothin' like it.", "Daring an' original. This port has found its painter." }
    else
        lines = { "Familiar, yet honest work. The crew clearly loves it.", "Nothin' new under the sun, but the crowd adores it." }
    end
    return random.line(lines) .. " " .. string.rep("*", random.intrange(3, 6)) .. " (" .. s.name .. ")"
end
